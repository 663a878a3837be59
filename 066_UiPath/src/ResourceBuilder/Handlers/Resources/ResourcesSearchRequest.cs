/*
 * Defines the request for searching resources of one kind within a solution context. Optional
 * filters and paging values are settable properties.
 */
using UiPath.Solutions.Core.Abstractions.Mediator;
using UiPath.ResourceBuilder.Localization;
using UiPath.ResourceBuilder.Models.Response;
using UiPath.ResourceBuilder.Mappings;
using UiPath.ResourceBuilder.Models.Internal;

namespace UiPath.ResourceBuilder.Handlers.Resources;

public record ResourcesSearchRequest(ISolutionContext Context, string Kind)
    : IRequest<ResourceSearchResult>
{
    // Search term for resources
    public string? SearchTerm { get; set; }

    /// <summary>
    /// Both the array and its elements may be null.
    /// </summary>
    public string?[]? Types { get; set; }

    /// <summary>
    /// An int property with no initializer, so it is 0 when left unset.
    /// </summary>
    public int PageSize { get; set; }

    public ResourceSearchCursor? Cursor { get; set; }

    public Guid? ProjectKey { get; set; }

    /// <summary>
    /// Include solution resources in the search result.
    /// </summary>
    public bool IncludeSolutionResources { get; set; } = true;
}
