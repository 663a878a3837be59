/*
 * Action filter that blocks a request before the action runs when a named feature flag is off. It
 * resolves the feature flag service from the request's services and throws a forbidden exception
 * that carries the feature name.
 */
using System.Globalization;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.FeatureFlags;
using UiPath.TestManagementHub.Common.Validators;

namespace UiPath.TestManagementHub.WebApiCommon.Attributes;

public class FeatureEnabledAttribute : ActionFilterAttribute
{
    private readonly string _featureName;

    public FeatureEnabledAttribute(string featureName)
    {
        _featureName = featureName;
    }
    public override void OnActionExecuting(ActionExecutingContext context)
    {
        base.OnActionExecuting(context);

        var featureFlagService = context.HttpContext.RequestServices.GetService<IFeatureFlagService>();

        // The stored name is turned into a Feature on each request. The error text is formatted
        // with invariant culture, so the message does not vary with the server's locale.
        if (!featureFlagService.IsEnabled(Feature.FromName(_featureName)))
        {
            throw new CustomForbiddenException(ApplicationErrorCode.FeatureNotEnabled, 
                    string.Format(CultureInfo.InvariantCulture, ErrorCodes.Feature_Not_Enabled, _featureName));
        }
    }
}
