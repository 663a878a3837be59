using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Platform.Rbac;
using UiPath.Platform.Rbac.DTOs;
using UiPath.Platform.Rbac.Services;
using UiPath.TestManagementHub.WebApiCommon.Security;
using Xunit;

namespace Enterprise.Tests.P091;

public class PermissionAttributeTests
{
    private sealed class Context : IRbacContext
    {
        public string IdentityServerBaseUrl => null;
        public string IdentityServerClientName => null;
        public CancellationToken CancellationToken => default;
        public Guid AccountId => Guid.Empty;
        public Guid TenantId { get; } = Guid.NewGuid();
        public Guid UserId { get; } = Guid.NewGuid();
        public Task<bool> ShouldBypassAuthorization(AuthorizationFilterContext context, RbacValidationRequest request) => Task.FromResult(false);
    }

    private sealed class Validator : IAccessValidator
    {
        public ResourceUserDto Checked;
        public string[] Asked;
        public Task<bool> CanUserAccessResourceAsync(ResourceUserDto userResource, string[] rolesOrPermissions)
        {
            (Checked, Asked) = (userResource, rolesOrPermissions);
            return Task.FromResult(false);
        }
    }

    private static async Task<(AuthorizationFilterContext Context, Validator Validator, Context Rbac)> AuthorizeAsync(IFilterFactory attribute, RouteData routeData)
    {
        var rbac = new Context();
        var validator = new Validator();
        var provider = new ServiceCollection()
            .AddSingleton<IRbacContext>(rbac)
            .AddSingleton<AccessValidatorResolver>(_ => validator)
            .BuildServiceProvider();
        var filter = (IAsyncAuthorizationFilter)attribute.CreateInstance(provider);
        var context = new AuthorizationFilterContext(new ActionContext(new DefaultHttpContext(), routeData, new ActionDescriptor()), new List<IFilterMetadata>());
        await filter.OnAuthorizationAsync(context);
        return (context, validator, rbac);
    }

    [Fact]
    public async Task Tenant_permission_is_checked_on_the_current_tenant()
    {
        var (context, validator, rbac) = await AuthorizeAsync(new HasPermissionOnTenantAttribute("Settings.Edit"), new RouteData());

        Assert.Equal(("Tenant", rbac.TenantId), (validator.Checked.ResourceType, validator.Checked.ResourceId));
        Assert.Equal(new[] { "Settings.Edit" }, validator.Asked);
        Assert.Equal(StatusCodes.Status403Forbidden, ((ObjectResult)context.Result).StatusCode);
    }

    [Fact]
    public async Task Project_permission_is_checked_on_the_project_of_the_route()
    {
        var projectId = Guid.NewGuid();
        var routeData = new RouteData();
        routeData.Values["projectId"] = projectId.ToString();

        var (_, validator, _) = await AuthorizeAsync(new HasPermissionOnProjectAttribute("TestCases.Read"), routeData);

        Assert.Equal(("Project", projectId), (validator.Checked.ResourceType, validator.Checked.ResourceId));
    }
}
