using System;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Filters;
using UiPath.Common.Authorization.Abstractions;
using UiPath.Common.Authorization.Helpers;

namespace UiPath.Common.Authorization.Handlers;

/// <summary>
/// Passes when the partition that routed the request is the one the user's token was issued for.
/// </summary>
public class PartitionValidationHandler
{
    public const string RoutingHeaderName = "X-Routing-Partition";

    private readonly PartitionValidationRule _rule;
    private readonly ActionExecutingContext _context;

    public PartitionValidationHandler(PartitionValidationRule rule, ActionExecutingContext context)
    {
        _rule = rule;
        _context = context;
    }

    public bool RunValidation(HttpContext httpContext)
    {
        httpContext ??= _context?.HttpContext;
        var requestPartition = httpContext?.Request.Headers[RoutingHeaderName].ToString();
        var userPartition = httpContext?.User?.FindFirst(ClaimHelper.PartitionClaimType)?.Value;
        return !string.IsNullOrEmpty(requestPartition)
            && string.Equals(requestPartition, userPartition, StringComparison.OrdinalIgnoreCase);
    }
}

/// <summary>
/// Passes when the token holds one of the rule's scopes.
/// </summary>
public class ScopeValidationHandler
{
    private readonly ScopeValidationRule _rule;

    public ScopeValidationHandler(ScopeValidationRule rule)
    {
        _rule = rule;
    }

    public Task<bool> RunValidationAsync(ClaimsPrincipal user)
    {
        var scopes = ClaimHelper.GetScopes(user);
        return Task.FromResult(scopes.Intersect(_rule.ScopeNames, StringComparer.Ordinal).Any());
    }
}

/// <summary>
/// Passes when the user is a member of one of the rule's groups.
/// </summary>
public class GroupValidationHandler
{
    private readonly GroupValidationRule _rule;
    private readonly IGroupMembershipService _membershipService;

    public GroupValidationHandler(GroupValidationRule rule, IGroupMembershipService membershipService)
    {
        _rule = rule;
        _membershipService = membershipService;
    }

    public async Task<bool> RunValidationAsync(ClaimsPrincipal user)
    {
        var groupIds = await _membershipService.GetGroupIdsAsync(user);
        return _rule.Values.Any(value => groupIds.Contains(value, StringComparer.OrdinalIgnoreCase));
    }
}
