using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IdentityServer4.Models;
using IdentityServer4.Validation;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Options;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Web.ActionResults;
using UiPath.IdentityServer.Web.Application.Services;
using UiPath.IdentityServer.Web.Attributes;
using UiPath.IdentityServer.Web.Models;
using UiPath.IdentityServer.Web.Services.IdentityServer;
using Xunit;

namespace Enterprise.Tests.P050
{
    public class IdentityServerWebRulesTests
    {
        private static Client ClientWith(params string[] redirectUris) => new Client
        {
            ClientId = "web",
            RedirectUris = redirectUris,
            PostLogoutRedirectUris = redirectUris
        };

        [Fact]
        public async Task RedirectUri_ExactOrWildcardOrSettingPatternPasses_OthersFail()
        {
            var validator = new WildcardRedirectUriValidator(Options.Create(new AppSettings { RedirectUriRegexPattern = "^https://trusted\\.test/" }));
            var client = ClientWith("https://app.test/callback", "https://*.tenant.test/signin");

            Assert.True(await validator.IsRedirectUriValidAsync("https://app.test/callback", client));
            Assert.True(await validator.IsRedirectUriValidAsync("https://acme.tenant.test/signin", client));
            Assert.True(await validator.IsPostLogoutRedirectUriValidAsync("HTTPS://ACME.TENANT.TEST/SIGNIN", client));
            Assert.True(await validator.IsRedirectUriValidAsync("https://trusted.test/any", client));
            // The wildcard covers the host part only where it stands; the rest must match.
            Assert.False(await validator.IsRedirectUriValidAsync("https://acme.tenant.test/other", client));
            Assert.False(await validator.IsRedirectUriValidAsync("https://evil.test/callback", client));
        }

        private sealed class RecordingInterceptor : ITokenRequestInterceptor
        {
            public int Calls;
            public bool ShouldIntercept(CustomTokenRequestValidationContext context) => true;
            public Task InterceptAsync(CustomTokenRequestValidationContext context) { Calls++; return Task.CompletedTask; }
        }

        private static CustomTokenRequestValidationContext TokenRequest(string grantType, bool requireSecret) => new CustomTokenRequestValidationContext
        {
            Result = new TokenRequestValidationResult(new ValidatedTokenRequest
            {
                GrantType = grantType,
                Client = new Client { ClientId = "c", RequireClientSecret = requireSecret }
            })
        };

        [Fact]
        public async Task TokenRequest_InterceptorsRunInOrder_AndTheFirstRefusalEndsTheRun()
        {
            var after = new RecordingInterceptor();
            var validator = new UiPathCustomTokenRequestValidator(new ITokenRequestInterceptor[] { new ClientCredentialsFlowTokenRequestInterceptor(), after });

            var refused = TokenRequest(GrantType.ClientCredentials, requireSecret: false);
            await validator.ValidateAsync(refused);
            Assert.True(refused.Result.IsError);
            Assert.Equal(0, after.Calls);

            var allowed = TokenRequest(GrantType.ClientCredentials, requireSecret: true);
            await validator.ValidateAsync(allowed);
            Assert.False(allowed.Result.IsError);
            Assert.Equal(1, after.Calls);
        }

        [Fact]
        public void InvalidModel_IsAnswered400WithoutRunningTheAction()
        {
            var actionContext = new ActionContext(new DefaultHttpContext(), new RouteData(), new ActionDescriptor());
            actionContext.ModelState.AddModelError("Code", "The Code field is required.");
            var context = new ActionExecutingContext(actionContext, new List<IFilterMetadata>(), new Dictionary<string, object>(), controller: null);

            new ValidateModelAttribute().OnActionExecuting(context);

            var result = Assert.IsType<BadRequestObjectResult>(context.Result);
            Assert.Contains("Code", ((SerializableError)result.Value).Keys);
        }

        [Fact]
        public async Task EmailLinks_PointAtTheFrontEndWithUserCodeAndLanguage_AndTheBodyCarriesTheLink()
        {
            var userId = Guid.NewGuid();
            var urls = new UrlHelperService(Options.Create(new AppSettings { IdentityServerAddress = "https://id.test/identity/" }));

            var link = urls.ResetPasswordCallbackLink(userId, "a+b/c", "de");
            Assert.Equal($"https://id.test/identity/reset-password?userId={userId}&code=a%2Bb%2Fc&language=de", link);

            var frontEnd = new UrlHelperService(Options.Create(new AppSettings { FrontendUrl = "https://portal.test", IdentityServerAddress = "https://id.test" }));
            Assert.StartsWith("https://portal.test/email-confirmation?", frontEnd.GenerateEmailConfirmationLink(userId, "x", null));

            var body = await new EmailTemplateProvider().GetConfirmationEmailBody(userId, new EmailTemplateModel { Name = "<ann>", Url = link });
            Assert.Contains("&lt;ann&gt;", body);
            Assert.Contains("code=a%2Bb%2Fc&amp;language=de", body);
        }

        [Fact]
        public void LoginError_IsSentToTheFrontEndsLoginPage_AndMaskedWhenCodesAreHidden()
        {
            RedirectWithErrorResult Redirect(bool hide)
            {
                var controller = new UiPath.IdentityServer.Web.Controllers.UI.BaseUiController(Options.Create(new AppSettings
                {
                    FrontendUrl = "https://portal.test/",
                    FailedLoginRedirectUrl = "https://help.test",
                    HideErrorCodesInUi = hide
                }));
                controller.ControllerContext = new ControllerContext { HttpContext = new DefaultHttpContext { TraceIdentifier = "t1" } };
                return controller.RedirectToLoginError(UiErrorCode.UserIsLockedOut, "/back");
            }

            Assert.Equal("https://portal.test/login?errorCode=214&returnUrl=%2Fback&failedLoginRedirectUrl=https%3A%2F%2Fhelp.test&traceId=t1", Redirect(false).Url);
            Assert.Equal(UiErrorCode.UserLoginFailed, Redirect(true).ErrorCode);
        }
    }
}
