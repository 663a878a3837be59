/*
 * An action filter for methods or classes that lets the action run only when at least one of its
 * configuration keys reads true from the settings provider. Otherwise it sets a 404 error result
 * before the action executes, so the action never runs.
 */
using System;
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Mvc.Filters;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Resources.Enums;
using UiPath.Orchestrator.Resources.Server;
using UiPath.Orchestrator.Web.Common.Extensions;
using UiPath.Orchestrator.Web.Common.Helpers;

namespace UiPath.Orchestrator.Web.Common.Authorization;

[AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
public class RequiresAnyConfigAttribute : ActionFilterAttribute
{
    public RequiresAnyConfigAttribute(params string[] configKeys)
    {
        this.ConfigKeys = configKeys;
    }

    public string[] ConfigKeys { get; }

    public override void OnActionExecuting(ActionExecutingContext actionContext)
    {
        var service = actionContext.HttpContext.GetRequiredService<ISettingsProvider>();

        // Any stops at the first true key. With no keys given, Any is false, so the request always
        // gets the 404.
        if (this.ConfigKeys.Any(x => service.GetBool(x)))
        {
            return;
        }

        actionContext.Result = ErrorResultBuilder.Build(HttpStatusCode.NotFound, ErrorCode.InvalidOperation, Resource.InvalidRequest);
    }
}
