using System.Linq;
using UiPath.Oidc;

namespace UiPath.Studio.Shell.Oidc.Extensions
{
    public static class UserInfoExtensions
    {
        /// <summary>
        /// The user's initials, as the account button shows them: the first letters of the first
        /// and last names, else of the e-mail address; empty without a user.
        /// </summary>
        public static string GetUserShortName(this UserInfo user)
        {
            if (user == null)
            {
                return string.Empty;
            }

            var initials = new[] { user.FirstName, user.LastName }
                .Where(name => !string.IsNullOrWhiteSpace(name))
                .Select(name => char.ToUpperInvariant(name.Trim()[0]))
                .ToArray();
            if (initials.Length > 0)
            {
                return new string(initials);
            }

            return string.IsNullOrEmpty(user.EmailAddress) ? string.Empty : char.ToUpperInvariant(user.EmailAddress[0]).ToString();
        }
    }
}
