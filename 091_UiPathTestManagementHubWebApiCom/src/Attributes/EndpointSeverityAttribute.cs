using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Filters;
using UiPath.Platform.Telemetry.Abstractions;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.WebApiCommon.Attributes;

/// <summary>
/// Serves the role of indicating the severity of an endpoint, used by SPM to determine the severity of an endpoint's errors.
/// </summary>
public class EndpointSeverityAttribute : ActionFilterAttribute
{
    /// <summary>
    /// With executeAction false, the attribute still marks the endpoint but writes nothing to
    /// telemetry.
    /// </summary>
    public EndpointSeverityAttribute(Severity severity, bool executeAction = true, bool acceptLockMode = false, bool useInnerExceptions = false)
    {
        UseInnerExceptions = useInnerExceptions;
        Severity = severity;
        ExecuteAction = executeAction;
        AcceptLockMode = acceptLockMode;
    }

    public Severity Severity { get; }

    public bool ExecuteAction { get; }

    public bool AcceptLockMode { get; }

    /// <summary>
    /// Marks an endpoint whose errors are classified by their inner exceptions.
    /// </summary>
    public bool UseInnerExceptions { get; }

    public override void OnActionExecuting(ActionExecutingContext context)
    {
        base.OnActionExecuting(context);

        // Without a telemetry context on the request the severity is not recorded and the request
        // proceeds.
        if (context.HttpContext?.GetContext() is { } telemetryContext && ExecuteAction)
        {
            telemetryContext.Properties["Severity"] = Severity.ToString();
        }
    }
}
