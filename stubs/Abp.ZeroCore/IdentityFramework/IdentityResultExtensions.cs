// Stand-in for the module-zero library of the application framework on ASP.NET Core Identity (not
// served here): turns a failed identity result into an exception the user is shown.
using System.Linq;
using Abp.UI;
using Microsoft.AspNetCore.Identity;

namespace Abp.IdentityFramework
{
    public static class IdentityResultExtensions
    {
        public static void CheckErrors(this IdentityResult identityResult)
        {
            if (identityResult.Succeeded)
            {
                return;
            }

            throw new UserFriendlyException(string.Join(" ", identityResult.Errors.Select(e => e.Description)));
        }
    }
}
