/*
 * Sign-out handler that always replaces the caller's RedirectUri with the frontend absolute form
 * of the configured SignedOutRedirectUri, then defers to the base handler.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Text.Encodings.Web;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.WebAPI.Authentication
{
    public class TMOpenIdConnectHandler : OpenIdConnectHandler
    {
        private readonly IApplicationRoutingService _applicationRoutingService;

        public TMOpenIdConnectHandler(IOptionsMonitor<OpenIdConnectOptions> options, ILoggerFactory loggerFactory, HtmlEncoder htmlEncoder, UrlEncoder encoder, ISystemClock clock, IApplicationRoutingService applicationRoutingService)
            : base(options, loggerFactory, htmlEncoder, encoder, clock)
        {
            _applicationRoutingService = applicationRoutingService;
        }

        public override Task SignOutAsync(AuthenticationProperties properties)
        {
            // Lets a sign-out called without properties still carry the redirect.
            properties ??= new AuthenticationProperties();
            // Overwrites any redirect the caller supplied.
            properties.RedirectUri = _applicationRoutingService.GetFrontendAbsoluteUrl(Options.SignedOutRedirectUri);

            return base.SignOutAsync(properties);
        }
    }
}
