/*
 * Handles a request that ties a six-digit consent code and a domain to the authenticated Windows
 * user. It checks the inputs and the "code" header first, stores the token, and replies with the
 * user's registered port as plain text.
 */
using System.Text.RegularExpressions;
using UiPath.BrowserInvocation.PortDiscoveryService.Interfaces;
using UiPath.BrowserInvocation.Shared.Impl;
using UiPath.BrowserInvocation.Shared.Interfaces;
using UiPath.BrowserInvocation.Shared.Model;
using UiPath.BrowserInvocation.Shared.Utilities;

namespace UiPath.BrowserInvocation.PortDiscoveryService.RequestHandlers
{
    public class AssociateConsentToken : RequestHandlerBase
    {
        private readonly IPortRegistry _portRegistry;
        private readonly string _path = "AssociateConsentToken";
        public AssociateConsentToken(IPortRegistry portRegistry)
        {
            _portRegistry = portRegistry;
        }
        public override void Handle(IHttpListenerContext context)
        {
            var consentCode = context.Request.QueryString["consentCode"];
            var domain = context.Request.QueryString["domain"];
            // The name comes from the Windows authentication the listener requires for this path.
            var username = context?.User?.Identity?.Name;
            var secretCode = context.Request.Headers["code"];
            // The consent code must be exactly six digits: "012345" passes, "12345" and "12a456"
            // fail.
            if (string.IsNullOrEmpty(consentCode) || string.IsNullOrEmpty(domain) ||
                string.IsNullOrEmpty(username) || !Regex.IsMatch(consentCode, "^[0-9]{6}$") || !SecretCodeUtility.IsValidSecretCode(secretCode))
            {
                Log.Information<AssociateConsentToken>($"Consent rejected for code {consentCode} for domain {domain}");
                context.Response.StatusCode = 400;
                return;
            }
            // For a user who has never registered a port this stores nothing, GetPort returns 0,
            // and the reply is "0".
            _portRegistry.AssociateToken(username, new ConsentToken(domain, consentCode));
            var portNumber = _portRegistry.GetPort(username);
            Log.Information<AssociateConsentToken>($"Consent associated with code {consentCode} for domain {domain}");
            AddResponse(portNumber.ToString(), context);
        }
        public override string Name()
        {
            return _path;
        }
    }
}
