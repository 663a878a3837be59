using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Security.Claims;
using Abp.Authorization;
using Enterprise.Tests.P007;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.OData.Formatter;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Web.Common.Authorization;
using UiPath.Orchestrator.Web.Common.Extensions;
using UiPath.Orchestrator.Web.Common.Helpers;
using Xunit;

namespace Enterprise.Tests.P216;

public class WebCommonTests
{
    private static ActionExecutingContext Executing(IServiceProvider services)
    {
        var action = new ActionContext(new DefaultHttpContext { RequestServices = services }, new RouteData(), new ActionDescriptor());
        return new ActionExecutingContext(action, new List<IFilterMetadata>(), new Dictionary<string, object>(), controller: null);
    }

    [Fact]
    public void An_action_that_requires_a_configuration_is_not_found_until_one_of_its_keys_is_on()
    {
        var values = new Dictionary<string, string> { ["Features.A"] = "false", ["Features.B"] = "true" };
        var services = new ServiceCollection()
            .AddSingleton(Proxy.Of<ISettingsProvider>(call => call.Method.Name == "GetAppSettingsValue" && values.TryGetValue((string)call.Arguments[0], out var v) ? v : null))
            .BuildServiceProvider();

        var refused = Executing(services);
        new RequiresAnyConfigAttribute("Features.A", "Features.C").OnActionExecuting(refused);
        var result = Assert.IsType<ObjectResult>(refused.Result);
        Assert.Equal(404, result.StatusCode);

        var allowed = Executing(services);
        new RequiresAnyConfigAttribute("Features.A", "Features.B").OnActionExecuting(allowed);
        Assert.Null(allowed.Result);
    }

    [Fact]
    public void A_service_token_needs_each_permission_or_its_read_or_write_scope()
    {
        var helper = new S2SAccessTokenApiAuthorizationHelper();
        ClaimsPrincipal Service(params string[] scopes) => new ClaimsPrincipal(new ClaimsIdentity(scopes.Select(s => new Claim("scope", s)), "S2SAuthorizationType"));
        var attribute = new[] { new S2SAccessTokenApiAuthorizeAttribute("Jobs") };

        helper.Authorize(Service("Jobs.Read"), "GET", attribute);
        helper.Authorize(Service("Jobs"), "POST", attribute);
        Assert.Throws<AbpAuthorizationException>(() => helper.Authorize(Service("Jobs.Read"), "POST", attribute));
        Assert.Throws<AbpAuthorizationException>(() => helper.Authorize(Service(), "GET", attribute));
        Assert.Throws<AbpAuthorizationException>(() => helper.Authorize(Service("Jobs"), "GET", new[] { new S2SAccessTokenApiAuthorizeAttribute("Forbidden") }));
        // A user's own sign-in is not checked here.
        helper.Authorize(new ClaimsPrincipal(new ClaimsIdentity(Array.Empty<Claim>(), "Cookies")), "POST", attribute);
    }

    private sealed class Body
    {
        [Required]
        public string Name { get; set; }
    }

    [Fact]
    public void Action_parameters_are_read_by_name_and_type_and_validated()
    {
        var parameters = new ODataActionParameters { ["count"] = 3, ["body"] = new Body { Name = "a" }, ["bad"] = new Body(), ["text"] = "x" };

        Assert.Equal(3, parameters.GetValue<int>("count"));
        Assert.Equal("a", parameters.GetReference<Body>("body").Name);
        Assert.Throws<BadRequestException>(() => parameters.GetValue<int>("missing"));
        Assert.Throws<BadRequestException>(() => parameters.GetValue<int>("text"));
        Assert.Throws<BadRequestException>(() => parameters.GetReference<Body>("text"));
        Assert.Null(parameters.GetReference<Body>("text", throwIfNull: false));
        Assert.Throws<ValidationException>(() => parameters.GetReference<Body>("bad"));
    }

    [Fact]
    public void A_user_agent_is_read_into_its_browser_and_system()
    {
        var agent = UserAgentParser.Parse("  Mozilla/5.0 (Windows NT 10.0; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/120.0.0.0 Safari/537.36 ");

        Assert.Equal("Chrome", agent.Browser);
        Assert.Equal("120.0", agent.BrowserVersion);
        Assert.Equal("Windows", agent.OperatingSystem);
        Assert.Same(agent, UserAgentParser.Parse("Mozilla/5.0 (Windows NT 10.0; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/120.0.0.0 Safari/537.36"));
        Assert.True(UserAgentParser.IsInternetExplorer("Mozilla/5.0 (Windows NT 10.0; Trident/7.0; rv:11.0) like Gecko"));
        Assert.Equal(512, UserAgentParser.Parse(new string('a', 600)).Text.Length);
    }
}
