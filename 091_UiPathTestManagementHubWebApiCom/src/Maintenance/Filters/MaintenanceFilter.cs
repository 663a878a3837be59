/*
 * Stops controller actions while the cached maintenance state covers the application or the
 * current tenant. It reads the tenant key from the operation context and asks
 * IMaintenanceStateCache for its latest snapshot. The action runs when maintenance is off, or when
 * a MaintenanceExemptAttribute lists the request's verb. Otherwise the filter adds a marker header
 * and redirects to the MaintenanceMode controller's Get action.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Common;

namespace UiPath.TestManagementHub.WebApiCommon.Maintenance.Filters;

public class MaintenanceFilter : IAsyncActionFilter
{
    public const string XUiPathMaintenanceHeader = "X-UIPATH-Maintenance";

    private readonly IMaintenanceStateCache _maintenanceCache;
    private readonly IOperationContextAccessor _operationContextAccessor;

    public MaintenanceFilter(IMaintenanceStateCache maintenanceCache, IOperationContextAccessor operationContextAccessor)
    {
        _maintenanceCache = maintenanceCache ?? throw new ArgumentNullException(nameof(maintenanceCache));
        _operationContextAccessor = operationContextAccessor ?? throw new ArgumentNullException(nameof(operationContextAccessor));
    }

    public Task OnActionExecutionAsync(ActionExecutingContext actionContext, ActionExecutionDelegate next)
    {
        // Only controller actions are checked. Other action descriptors pass straight through.
        if (actionContext.ActionDescriptor is not ControllerActionDescriptor controllerActionDescriptor)
        {
            return next();
        }

        Guid? tenantId = _operationContextAccessor.OperationContext.TenantKey;
        bool isInMaintenance = _maintenanceCache.GetMaintenanceState().IsInMaintenanceMode(tenantId);

        if (!isInMaintenance)
        {
            return next();
        }

        var bypassAttribute = controllerActionDescriptor.GetAttributeFromActionOrController<MaintenanceExemptAttribute>();
        // HttpVerbs is one comma-separated string and Contains is a substring test on it.
        // Uppercasing the method lets 'post' match the default 'GET,POST,PUT,PATCH,DELETE'.
        // Without the attribute, the request is blocked.
        if (bypassAttribute != null && bypassAttribute.HttpVerbs.Contains(actionContext.HttpContext.Request.Method.ToUpperInvariant()))
        {
            return next();
        }


        // Setting Result without calling next short-circuits the action, so the header and
        // redirect are the whole response.
        actionContext.HttpContext.Response.Headers.Add(XUiPathMaintenanceHeader, "MaintenanceMode");
        actionContext.Result = new RedirectToRouteResult(new RouteValueDictionary(new { controller = "MaintenanceMode", action = "Get" }));
        return Task.CompletedTask;
    }
}
