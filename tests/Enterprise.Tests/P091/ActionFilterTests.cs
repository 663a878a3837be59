using System.Collections.Generic;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.FeatureFlags;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using Xunit;

namespace Enterprise.Tests.P091;

public class ActionFilterTests
{
    private sealed class Flags(params Feature[] enabled) : IFeatureFlagService
    {
        public bool IsEnabled(Feature toggleName) => System.Array.IndexOf(enabled, toggleName) >= 0;
        public IDictionary<Feature, bool> GetFeatureFlags(IEnumerable<Feature> features) => throw new System.NotSupportedException();
    }

    private static ActionExecutingContext Executing(IFeatureFlagService flags = null)
    {
        var http = new DefaultHttpContext { RequestServices = new ServiceCollection().AddSingleton(flags ?? new Flags()).BuildServiceProvider() };
        return new ActionExecutingContext(new ActionContext(http, new RouteData(), new ActionDescriptor()), new List<IFilterMetadata>(), new Dictionary<string, object>(), null);
    }

    [Fact]
    public void Feature_gated_action_is_forbidden_while_the_feature_is_off()
    {
        var attribute = new FeatureEnabledAttribute(nameof(Feature.ActivityCoverage));

        attribute.OnActionExecuting(Executing(new Flags(Feature.ActivityCoverage)));
        var refused = Assert.Throws<CustomForbiddenException>(() => attribute.OnActionExecuting(Executing()));

        Assert.Equal(ApplicationErrorCode.FeatureNotEnabled, refused.ApplicationErrorCode);
        Assert.Contains("ActivityCoverage", refused.Message);
    }

    [Fact]
    public void Sunset_header_gives_the_date_of_the_deployment_kind_and_keeps_an_earlier_one()
    {
        var cloud = new ApiSunsetFilterAttribute(Options.Create(new PlatformConfiguration { CloudEnabled = true }), "Sat, 01 Mar 2025 00:00:00 GMT", "Sun, 01 Mar 2026 00:00:00 GMT");
        var onPremises = new ApiSunsetFilterAttribute(Options.Create(new PlatformConfiguration()), "Sat, 01 Mar 2025 00:00:00 GMT", "Sun, 01 Mar 2026 00:00:00 GMT");
        var first = Executing();
        var second = Executing();
        second.HttpContext.Response.Headers["Sunset"] = "earlier";

        cloud.OnActionExecuting(first);
        onPremises.OnActionExecuting(second);
        var third = Executing();
        onPremises.OnActionExecuting(third);

        Assert.Equal("Sat, 01 Mar 2025 00:00:00 GMT", first.HttpContext.Response.Headers["Sunset"]);
        Assert.Equal("earlier", second.HttpContext.Response.Headers["Sunset"]);
        Assert.Equal("Sun, 01 Mar 2026 00:00:00 GMT", third.HttpContext.Response.Headers["Sunset"]);
    }
}
