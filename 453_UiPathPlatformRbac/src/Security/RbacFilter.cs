/*
 * Authorizes a request before the action runs. If the RBAC context does not bypass the check, it
 * resolves a resource key, builds a ResourceUserDto for the current user and tenant, and asks the
 * validator chosen by the resolver. A denial sets a 403 result, which stops the action; on success
 * the result stays unset and the pipeline goes on.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using UiPath.Platform.Rbac.DTOs;
using UiPath.Platform.Rbac.Enums;
using UiPath.Platform.Rbac.Properties;
using UiPath.Platform.Rbac.Services;

namespace UiPath.Platform.Rbac.Security;

public class RbacFilter : IAsyncAuthorizationFilter
{
    private readonly RbacValidationRequest _request;
    private readonly IRbacContext _rbacContext;
    private readonly AccessValidatorResolver _accessValidatorResolver;

    public RbacFilter(RbacValidationRequest rbacValidationRequest,
        IRbacContext rbacContext,
        AccessValidatorResolver accessValidatorResolver)
    {
        _request = rbacValidationRequest;
        _rbacContext = rbacContext;
        _accessValidatorResolver = accessValidatorResolver;
    }

    public async Task OnAuthorizationAsync(AuthorizationFilterContext context)
    {
        // The bypass runs before the key lookup, so a bypassed request can never reach the
        // empty-key exception.
        if (await _rbacContext.ShouldBypassAuthorization(context, _request))
        {
            return;
        }

        var resourceKey = await GetResourceKey(context);
        // A missing key throws instead of returning 403, so it surfaces as an error.
        if (resourceKey == Guid.Empty)
        {
            throw new InvalidOperationException(Resources.Resource_Key_Not_Specified);
        }

        // Permissions win when at least one is present; with Permissions null and Roles ["Admin"],
        // the resolver gets false and the roles are checked.
        var hasPermissions = _request.Permissions?.Any() == true;
        var rolesOrPermissions = hasPermissions ? _request.Permissions : _request.Roles;

        var resourceUserDto = new ResourceUserDto
        {
            ResourceType = _request.ResourceType,
            ResourceId = resourceKey,
            UserOrGroupId = _rbacContext.UserId,
            TenantId = _rbacContext.TenantId
        };

        var accessValidator = _accessValidatorResolver(hasPermissions);
        var hasAccess = await accessValidator.CanUserAccessResourceAsync(resourceUserDto, rolesOrPermissions);
        if (!hasAccess)
        {
            context.Result = GetForbiddenResult(resourceKey);
        }
    }

    private IActionResult GetForbiddenResult(Guid resourceKey)
    {
        return new ObjectResult(new RbacErrorResponse()
        {
            ResourceType = _request.ResourceType,
            ResourceKey = resourceKey,
            ResourceKeyName = _request.ResourceKeyName,
            Message = Resources.Unauthorized_To_Perform_Action,
            ErrorCode = ErrorCodes.NoAccess.ToString()
        })
        {
            StatusCode = StatusCodes.Status403Forbidden
        };
    }

    //Override this to update for route, query, authtoken and HttpContext keys
    protected virtual async Task<Guid> GetResourceKey(AuthorizationFilterContext context)
    {
        // Tenant resources take their key from the context's tenant id in any letter case, so no
        // route value is needed.
        if (_request.ResourceType.Equals("Tenant", StringComparison.OrdinalIgnoreCase))
        {
            return _rbacContext.TenantId;
        }

        var resourceKey = _request.ResourceKeySource switch
        {
            ResourceKeySource.Route => context.RouteData.Values[_request.ResourceKeyName]?.ToString(),
            _ => null
        };

        // Guid.Parse throws FormatException on a route value that is not a Guid, so a malformed
        // key errors out instead of being denied.
        return await Task.FromResult(string.IsNullOrEmpty(resourceKey)
            ? Guid.Empty
            : Guid.Parse(resourceKey));
    }
}
