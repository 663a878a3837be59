/*
 * Records a consent token that the authenticated user rejected, so that later GetPort calls with
 * the same code and origin get 403 instead of 401.
 */
using UiPath.BrowserInvocation.PortDiscoveryService.Interfaces;
using UiPath.BrowserInvocation.Shared.Impl;
using UiPath.BrowserInvocation.Shared.Interfaces;
using UiPath.BrowserInvocation.Shared.Model;
using UiPath.BrowserInvocation.Shared.Utilities;

namespace UiPath.BrowserInvocation.PortDiscoveryService.RequestHandlers
{
    public class RejectConsentToken : RequestHandlerBase
    {
        private readonly IPortRegistry _portRegistry;
        private readonly string _path = "RejectConsentToken";
        public RejectConsentToken(IPortRegistry portRegistry)
        {
            _portRegistry = portRegistry;
        }
        public override void Handle(IHttpListenerContext context)
        {
            var consentCode = context.Request.QueryString["consentCode"];
            var domain = context.Request.QueryString["domain"];
            var username = context?.User?.Identity?.Name;
            var secretCode = context.Request.Headers["code"];
            // Unlike AssociateConsentToken, the consent code is not checked against the six-digit
            // format.
            if (string.IsNullOrEmpty(consentCode) || string.IsNullOrEmpty(domain)
                                                  || string.IsNullOrEmpty(username) || !SecretCodeUtility.IsValidSecretCode(secretCode))
            {
                context.Response.StatusCode = 400;
                return;
            }
            // If the user never registered a port, the token is dropped, but the reply is still a
            // success with an empty body.
            _portRegistry.RejectToken(username, new ConsentToken(domain, consentCode));
            AddResponse(string.Empty, context);
        }
        public override string Name() => _path;
    }
}
