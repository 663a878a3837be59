/*
 * Records a six-digit consent code for a domain in the token registry. A caller is trusted only
 * when its authenticated user name matches, case-insensitively, the account running this process
 * and its code header passes SecretCodeUtility. Untrusted callers get 401. Missing values, or a
 * code that is not exactly six digits, get 400. On success it adds a ConsentToken and logs the
 * domain, setting no status code itself.
 */
using System.Security.Principal;
using System.Text.RegularExpressions;
using UiPath.BrowserInvocation.RobotAPI.Listener.Interfaces;
using UiPath.BrowserInvocation.Shared.Interfaces;
using UiPath.BrowserInvocation.Shared.Model;
using UiPath.BrowserInvocation.Shared.Utilities;

namespace UiPath.BrowserInvocation.RobotAPI.Listener.RequestHandlers {
    public class AssociateConsentToken : RobotApiBaseHandler
    {
        private readonly string _path = "AssociateConsentToken";
        private readonly ITokenRegistry _tokenRegistry;

        public AssociateConsentToken(ITokenRegistry tokenRegistry)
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

            // Example: a trusted caller sending 12345a or 1234567 fails the ^[0-9]{6}$ pattern and
            // gets 400.
            if (!isTrusted || string.IsNullOrEmpty(consentCode) || string.IsNullOrEmpty(domain) || Regex.IsMatch(consentCode, "^[0-9]{6}$") == false)
            {
                Log.Information<AssociateConsentToken>("Consent rejected for domain " + domain);
                context.Response.StatusCode = !isTrusted ? 401 : 400;
                return;
            }

            _tokenRegistry.AddConsentToken(new ConsentToken(domain, consentCode));
            Log.Information<AssociateConsentToken>("Consent associated for domain " + domain);
        }

        public override string Name()
        {
            return _path;
        }
    }
}
