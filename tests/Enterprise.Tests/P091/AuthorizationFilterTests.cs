using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using Xunit;

namespace Enterprise.Tests.P091;

public class AuthorizationFilterTests
{
    private static async Task<IActionResult> AuthorizeAsync(IFilterFactory attribute, string method, ClaimsPrincipal user)
    {
        var services = new ServiceCollection();
        services.AddLogging();
        // The host defines the policies the attributes name; here ACCESS_TOKEN needs a "tm.tid" claim.
        services.AddAuthorization(o =>
        {
            o.AddPolicy("ACCESS_TOKEN", p => p.RequireClaim("tm.tid"));
            o.AddPolicy("ADMIN", p => p.RequireRole("admin"));
        });
        var filter = (IAsyncAuthorizationFilter)attribute.CreateInstance(services.BuildServiceProvider());
        var http = new DefaultHttpContext { User = user };
        http.Request.Method = method;
        var context = new AuthorizationFilterContext(new ActionContext(http, new RouteData(), new ActionDescriptor()), new List<IFilterMetadata>());
        await filter.OnAuthorizationAsync(context);
        return context.Result;
    }

    private static ClaimsPrincipal Caller(string authenticationType, params (string Type, string Value)[] claims)
    {
        var identity = new ClaimsIdentity(authenticationType);
        foreach (var (type, value) in claims) identity.AddClaim(new Claim(type, value));
        return new ClaimsPrincipal(identity);
    }

    [Fact]
    public async Task OAuth_endpoint_needs_the_read_or_write_scope_of_the_method()
    {
        var attribute = new OAuthAuthorizeAttribute("TM.TestCases");
        var reader = Caller("Bearer", ("tm.tid", "t"), ("scope", "TM.TestCases.Read"));

        Assert.Null(await AuthorizeAsync(attribute, "GET", reader));
        Assert.IsType<ForbidResult>(await AuthorizeAsync(attribute, "POST", reader));
        Assert.IsType<ForbidResult>(await AuthorizeAsync(attribute, "GET", Caller("Bearer", ("scope", "TM.TestCases.Read"))));
        Assert.Null(await AuthorizeAsync(attribute, "POST", Caller("JWT_S2S", ("tm.tid", "t"), ("tm.bypscpval", "true"))));
        Assert.IsType<UnauthorizedResult>(await AuthorizeAsync(attribute, "GET", new ClaimsPrincipal(new ClaimsIdentity())));
    }

    [Fact]
    public async Task Ui_endpoint_applies_its_policies_to_users_but_not_to_service_callers()
    {
        var attribute = new UiAuthorizeAttribute("ADMIN");

        Assert.IsType<ForbidResult>(await AuthorizeAsync(attribute, "GET", Caller("TMH.AUTH.COOKIE")));
        Assert.Null(await AuthorizeAsync(attribute, "GET", Caller("TMH.AUTH.COOKIE", (ClaimTypes.Role, "admin"))));
        Assert.Null(await AuthorizeAsync(attribute, "GET", Caller("JWT_S2S")));
    }
}
