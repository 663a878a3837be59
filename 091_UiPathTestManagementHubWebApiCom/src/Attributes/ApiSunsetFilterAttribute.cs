using System;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;

namespace UiPath.TestManagementHub.WebApiCommon.Attributes;

/// <summary>
/// Serves the role of automatically appending the Sunset header containing a timestamp,
/// which represents the end-of-life of a legacy API endpoint decorated with this attribute.
/// </summary>
/// <remarks>
/// The timestamp is formatted so that it can be used in reactions to deprecation.<br />
/// If the response already contains the header, the attribute will not append the header and will not override any old value.
/// </remarks>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public class ApiSunsetFilterAttribute : ActionFilterAttribute
{
    private readonly PlatformConfiguration _platformConfig;
    private readonly string _sunsetTimeCloud;
    private readonly string _sunsetTimeOnPremises;
    
    /// <summary>
    /// Both timestamps are stored as given; a null one would be sent as the header value for that
    /// platform.
    /// </summary>
    public ApiSunsetFilterAttribute(IOptions<PlatformConfiguration> platformConfig, string sunsetTimeCloud, string sunsetTimeOnPremises)
    {
        _platformConfig = platformConfig.Value ?? throw new ArgumentNullException(nameof(platformConfig));
        _sunsetTimeCloud = sunsetTimeCloud;
        _sunsetTimeOnPremises = sunsetTimeOnPremises;
    }

    /// <summary>
    /// The header is added before the action runs, and only if the response does not already have
    /// it, so a value set earlier in the pipeline is kept.
    /// </summary>
    public override void OnActionExecuting(ActionExecutingContext context)
    {
        if (!context.HttpContext.Response.Headers.ContainsKey("Sunset"))
        {
            // CloudEnabled picks which configured timestamp is sent. The strings are passed
            // through as given, with no parsing or format check.
            var sunsetTimestamp = _platformConfig.CloudEnabled
                ? _sunsetTimeCloud
                : _sunsetTimeOnPremises;
            context.HttpContext.Response.Headers.Add("Sunset", sunsetTimestamp);
        }
    }
}
