using System;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service.Impl;
using Xunit;

namespace Enterprise.Tests.P091;

public class ApplicationRoutingServiceTests
{
    private static ApplicationRoutingService Routing(PlatformConfiguration platform, HttpContext request = null, string backendUrl = null) => new(
        new HttpContextAccessor { HttpContext = request },
        new OperationContextAccessor(),
        Options.Create(new BasicConfiguration { FrontendUrl = "https://tm.example/app", BackendUrl = backendUrl }),
        Options.Create(platform),
        NullLogger<ApplicationRoutingService>.Instance,
        Options.Create(new IdentityServerConfiguration { Authority = "https://id.example:8443/identity" }));

    [Fact]
    public void Redirect_stays_inside_the_frontend_or_falls_back_to_its_root()
    {
        var routing = Routing(new PlatformConfiguration());

        Assert.Equal(new Uri("https://tm.example:443/app/projects/1"), routing.GetValidRedirectUri("https://tm.example:443/app/projects/1"));
        Assert.Equal(new Uri("https://tm.example/app/"), routing.GetValidRedirectUri("https://tm.example/app-evil/x"));
        Assert.Equal(new Uri("https://tm.example/app/"), routing.GetValidRedirectUri("https://evil.example/app/x"));
    }

    [Fact]
    public void Behind_the_gateway_urls_take_the_host_of_the_request_or_of_the_identity_server()
    {
        var platform = new PlatformConfiguration { IntegrationEnabled = true };
        var request = new DefaultHttpContext();
        request.Request.Scheme = "https";
        request.Request.Host = new HostString("cloud.example");
        request.Request.PathBase = "/org/tenant/svc_";

        Assert.Equal("https://cloud.example/org/tenant/svc_/api/x", Routing(platform, request).GetBackendAbsoluteUrl("/api/x"));
        Assert.Equal("https://id.example", Routing(platform).GetFrontendAbsoluteUrl());
        Assert.Equal("https://api.example/org/tenant/svc_/api/x", Routing(platform, request, "https://api.example").GetBackendAbsoluteUrl("/api/x"));
    }
}
