using System.Threading.Tasks;
using UiPath.RobotJS.Shared.Interfaces;

namespace UiPath.RobotJS.Shared;

public static class Helpers
{
    /// <summary>
    /// True when the user accepted the site's consent code. Otherwise the request is answered 403
    /// when the user rejected that code, else 401, readable by the calling site.
    /// </summary>
    public static Task<bool> IsAuthorizedByConsentCode(IHttpListenerContext context, IRobotJsSettings settings,
        IDomainConsentCheck consentCheck, string domain, string consentCode)
    {
        if (!string.IsNullOrEmpty(consentCode) && consentCheck.IsAccepted(domain, consentCode))
        {
            return Task.FromResult(true);
        }

        context.Response.StatusCode = !string.IsNullOrEmpty(consentCode) && consentCheck.IsRejected(domain, consentCode) ? 403 : 401;
        HttpListenerContextExtensions.SetCorsHeaders(context);
        return Task.FromResult(false);
    }
}
