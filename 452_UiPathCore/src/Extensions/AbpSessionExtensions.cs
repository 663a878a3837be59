/*
 * Reads per-request values for an ABP session: the organization unit id stored in
 * HttpContext.Current.Items, and the RobotKey claim of the current thread principal. Both return
 * null when there is no HTTP context.
 */
using Abp.Runtime.Session;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using System.Web;

namespace UiPath.Core.Extensions
{
    public static class AbpSessionExtensions
    {
        public static long? GetOrganizationUnitId(this IAbpSession session)
        {
            // && binds tighter than ||, so this returns null when a non-null session has no user,
            // or when there is no HTTP context. A null session on its own does not return early.
            if (session != null && !session.UserId.HasValue || HttpContext.Current == null)
            {
                return null;
            }

            if (HttpContext.Current.Items["organizationUnitId"] != null)
            {
                return (long) HttpContext.Current.Items["organizationUnitId"];
            }

            return null;
        }

        public static string GetRobotKey(this IAbpSession session)
        {
            if (session != null && !session.UserId.HasValue || HttpContext.Current == null)
            {
                return null;
            }

            // This step requires the current principal's identity to be a ClaimsIdentity, or the
            // cast throws.
            var identity = (ClaimsIdentity)Thread.CurrentPrincipal.Identity;
            return identity.Claims.Where(c => c.Type == "RobotKey").Select(c => c.Value).FirstOrDefault();
        }
    }
}
