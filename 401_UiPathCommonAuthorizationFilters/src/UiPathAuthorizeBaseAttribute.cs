using Microsoft.AspNetCore.Mvc.Filters;
using UiPath.Common.Authorization.Abstractions;

namespace UiPath.Common.Authorization.Filters;

/// <summary>
/// Base of the authorization filters: each runs as an action filter, in the order its
/// <see cref="FilterOrder"/> gives, and records its outcome in the request's authorization context.
/// </summary>
public abstract class UiPathAuthorizeBaseAttribute : ActionFilterAttribute, IOrderedFilter
{
    public abstract AuthorizeFiltersOrder FilterOrder { get; }

    int IOrderedFilter.Order => (int)FilterOrder;
}
