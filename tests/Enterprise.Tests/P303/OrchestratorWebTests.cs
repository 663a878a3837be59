using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Abp.Application.Features;
using Abp.Authorization;
using Abp.Configuration.Startup;
using Abp.Domain.Uow;
using Abp.Localization;
using Abp.Localization.Sources;
using Abp.MultiTenancy;
using Abp.Runtime.Session;
using Enterprise.Tests.P007;
using Enterprise.Tests.P358;
using Microsoft.AspNetCore.Http;
using Abp.Events.Bus;
using Abp.Web.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using UiPath.Orchestrator.Web.Common.Authorization;
using UiPath.Orchestrator.Web.Common.Controllers;
using UiPath.Orchestrator.Application.MultiTenancy.Dto;
using UiPath.Orchestrator.Core.Caching;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.FeatureFlags;
using UiPath.Orchestrator.Security.Auth.Common.UserMapping;
using UiPath.Orchestrator.Web.Api.Api.Models;
using UiPath.Orchestrator.Web.Api.Controllers;
using UiPath.Orchestrator.Web.Api.Model.UserProvision;
using UiPath.Orchestrator.Web.Authorization;
using UiPath.Orchestrator.Web.Helpers;
using Xunit;

namespace Enterprise.Tests.P303
{
    public class OrchestratorWebTests
    {
        [Fact]
        public async Task User_provisioning_lists_the_directory_users_tenants_and_maps_the_login_in_the_named_tenant()
        {
            using var host = new CoreTestHost();
            var unitOfWorkManager = host.Resolve<IUnitOfWorkManager>();
            var mappedIn = new List<(string Identifier, int? Tenant)>();
            var mapper = Proxy.Of<IDirectoryUserMapper>(call =>
            {
                if (call.Method.Name == nameof(IDirectoryUserMapper.GetTenantsAsync))
                {
                    return Task.FromResult<IEnumerable<TenantDto>>(new[] { new TenantDto { Id = 2, Name = "acme", Key = "k2", DisplayName = "Acme", IsActive = true } });
                }

                mappedIn.Add(((string)call.Arguments[1], unitOfWorkManager.Current.GetTenantId()));
                return Task.FromResult((string)call.Arguments[1] == "S-1" ? ExternalLoginResult.Provisioned : ExternalLoginResult.NotMapped);
            });
            var tenants = Proxy.Of<ITenantCache>(call => (string)call.Arguments[0] == "acme" ? new UiTenantCacheItem { Id = 2, TenancyName = "acme" } : null);
            var controller = new UserProvisionController(mapper, unitOfWorkManager, tenants);

            var listed = Assert.IsType<List<UserProvisionTenantDto>>(Assert.IsType<OkObjectResult>(await controller.GetTenants("corp", "S-1")).Value);
            Assert.Equal(("acme", "k2", "Acme", true), (listed[0].Name, listed[0].Key, listed[0].DisplayName, listed[0].IsActive));

            using (var uow = unitOfWorkManager.Begin())
            {
                Assert.IsType<OkResult>(await controller.MapLogin(new UserProvisionMapLoginRequest { Domain = "corp", Identifier = "S-1", TenancyName = "acme" }));
                Assert.IsType<NotFoundResult>(await controller.MapLogin(new UserProvisionMapLoginRequest { Domain = "corp", Identifier = "S-2", TenancyName = "acme" }));
                uow.Complete();
            }

            Assert.Equal(new[] { ("S-1", (int?)2), ("S-2", (int?)2) }, mappedIn);
        }

        private sealed class Session : IAbpSession
        {
            public long? UserId { get; set; }
            public int? TenantId { get; set; }
            public MultiTenancySides MultiTenancySide => TenantId.HasValue ? MultiTenancySides.Tenant : MultiTenancySides.Host;
            public long? ImpersonatorUserId => null;
            public int? ImpersonatorTenantId => null;
            public System.IDisposable Use(int? tenantId, long? userId) => null;
        }

        public class Reports
        {
            [RequiresFeature("Features.Reports")]
            public void Export()
            {
            }
        }

        private static UiAuthorizationHelper Helper(Session session, bool enabled, params string[] features) =>
            new(Proxy.Of<IUiFeatureChecker>(call => Task.FromResult(features.Contains((string)call.Arguments[0]))),
                Proxy.Of<IAuthorizationConfiguration>(call => enabled))
            {
                AbpSession = session,
                PermissionChecker = Proxy.Of<IPermissionChecker>(call => Task.FromResult(true)),
                LocalizationManager = Proxy.Of<ILocalizationManager>(call => Proxy.Of<ILocalizationSource>(c => "Not logged in.")),
            };

        [Fact]
        public async Task Authorization_needs_a_signed_in_user_and_checks_features_only_inside_a_tenant_through_the_orchestrator_feature_checker()
        {
            var export = typeof(Reports).GetMethod(nameof(Reports.Export));
            var anonymous = new Session();
            await Assert.ThrowsAsync<AbpAuthorizationException>(() => Helper(anonymous, enabled: true).AuthorizeAsync(new IAbpAuthorizeAttribute[0]));
            await Helper(anonymous, enabled: false).AuthorizeAsync(new IAbpAuthorizeAttribute[0]);

            await Assert.ThrowsAsync<AbpAuthorizationException>(() => Helper(new Session { UserId = 1, TenantId = 2 }, enabled: true).AuthorizeAsync(export, typeof(Reports)));
            await Helper(new Session { UserId = 1, TenantId = 2 }, enabled: true, "Features.Reports").AuthorizeAsync(export, typeof(Reports));
            await Helper(new Session { UserId = 1 }, enabled: true).AuthorizeAsync(export, typeof(Reports));
        }

        public class QueuesApiController : ControllerBase
        {
            public void Get()
            {
            }
        }

        public class HomeController : BaseMvcController
        {
            public void Index()
            {
            }
        }

        private static AuthorizationFilterContext Filtered<TController>(string action, bool signedIn)
        {
            var http = new DefaultHttpContext();
            if (signedIn)
            {
                http.User = new System.Security.Claims.ClaimsPrincipal(new System.Security.Claims.ClaimsIdentity("Bearer"));
            }

            var descriptor = new ControllerActionDescriptor { MethodInfo = typeof(TController).GetMethod(action), ControllerTypeInfo = typeof(TController).GetTypeInfo() };
            return new AuthorizationFilterContext(new ActionContext(http, new RouteData(), descriptor), new List<IFilterMetadata>());
        }

        private static UiAuthorizationFilter Filter(System.Exception failure) => new(
            Proxy.Of<IAuthorizationHelper>(call => failure is null ? Task.CompletedTask : throw failure),
            Proxy.Of<IErrorInfoBuilder>(call => new ErrorInfo("Something broke.")),
            Proxy.Of<IEventBus>(call => null),
            Proxy.Of<IS2SAccessTokenApiAuthorizationHelper>(call => null),
            Proxy.Of<ILocalizationManager>(call => Proxy.Of<ILocalizationSource>(c => "text:" + c.Arguments[0])));

        [Fact]
        public async Task A_refused_api_call_gets_401_or_403_with_an_error_body_a_page_is_challenged_and_an_unexpected_failure_is_a_500()
        {
            var anonymous = Filtered<QueuesApiController>("Get", signedIn: false);
            var signedIn = Filtered<QueuesApiController>("Get", signedIn: true);
            var page = Filtered<HomeController>("Index", signedIn: false);
            var broken = Filtered<QueuesApiController>("Get", signedIn: true);
            var skipped = Filtered<QueuesApiController>("Get", signedIn: false);
            skipped.HttpContext.Items[UiAuthorizationHelper.ShouldAuthorizeRequestKey] = false;

            foreach (var context in new[] { anonymous, signedIn, page, skipped })
            {
                await Filter(new AbpAuthorizationException("no")).OnAuthorizationAsync(context);
            }

            await Filter(new System.InvalidOperationException("boom")).OnAuthorizationAsync(broken);

            var unauthorized = Assert.IsType<ObjectResult>(anonymous.Result);
            var body = Assert.IsType<UiAjaxResponse>(unauthorized.Value);
            Assert.Equal((401, true, "text:DefaultError401"), (unauthorized.StatusCode, body.UnAuthorizedRequest, body.Error.Message));
            Assert.Equal(403, Assert.IsType<ObjectResult>(signedIn.Result).StatusCode);
            Assert.IsType<ChallengeResult>(page.Result);
            var failed = Assert.IsType<ObjectResult>(broken.Result);
            Assert.Equal((500, "Something broke."), (failed.StatusCode, ((UiAjaxResponse)failed.Value).Error.Message));
            Assert.Null(skipped.Result);
        }

        /// <summary>The host's accessor, without the framework's process-wide holder.</summary>
        private sealed class Accessor : IHttpContextAccessor
        {
            public HttpContext HttpContext { get; set; }
        }

        [Fact]
        public void Headers_are_read_from_the_current_request_and_only_a_bearer_scheme_counts()
        {
            var context = new DefaultHttpContext();
            var headers = new HttpHeadersProvider(new Accessor { HttpContext = context });
            Assert.Null(headers.GetValue("X-Missing"));
            Assert.False(headers.HasBearerAuthorization());

            context.Request.Headers.Authorization = "bearer abc";
            Assert.True(headers.HasBearerAuthorization());
            context.Request.Headers.Authorization = "Basic abc";
            Assert.False(headers.HasBearerAuthorization());
            Assert.Null(new HttpHeadersProvider(new Accessor()).GetValue("Authorization"));
        }
    }
}
