/*
 * Records a consent code as rejected for a domain, using the same trust test as
 * AssociateConsentToken. The caller's Windows user name must equal this process's account, and its
 * code header must pass SecretCodeUtility. Untrusted callers get 401, and a missing consentCode or
 * domain gets 400. Unlike the associate path, the code's format is not checked and nothing is
 * logged.
 */
using System.Security.Principal;
using UiPath.BrowserInvocation.RobotAPI.Listener.Interfaces;
using UiPath.BrowserInvocation.Shared.Interfaces;
using UiPath.BrowserInvocation.Shared.Model;
using UiPath.BrowserInvocation.Shared.Utilities;

namespace UiPath.BrowserInvocation.RobotAPI.Listener.RequestHandlers {
    public class RejectConsentToken : RobotApiBaseHandler
    {
        private readonly string _path = "RejectConsentToken";
        private readonly ITokenRegistry _tokenRegistry;

        public RejectConsentToken(ITokenRegistry tokenRegistry)
        {
            _tokenRegistry = tokenRegistry;
        }

        public override void Handle(IHttpListenerContext context)
        {
            var username = context?.User?.Identity?.Name;
            var consentCode = context.Request.QueryString["consentCode"];
            var domain = context.Request.QueryString["domain"];

            var secret = context.Request.Headers["code"];

            var isTrusted = string.Equals(WindowsIdentity.GetCurrent().Name, username, System.StringComparison.InvariantCultureIgnoreCase) &&
                            SecretCodeUtility.IsValidSecretCode(secret);

            if (!isTrusted || string.IsNullOrEmpty(consentCode) || string.IsNullOrEmpty(domain))
            {
                context.Response.StatusCode = !isTrusted ? 401 : 400;
                return;
            }

            _tokenRegistry.AddRejectedToken(new ConsentToken(domain, consentCode));
        }

        public override string Name()
        {
            return _path;
        }
    }
}
