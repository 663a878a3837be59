/*
 * Builds display strings for a user, preferring both names, then whichever single name is set,
 * then the email. GetUserShortName upper-cases the initials from the private GetUserInitials and
 * turns empty initials into null.
 */
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Extensions
{
    internal static class UserInfoExtensions
    {
        public static string? GetUserShortName(this UserInfo userInfo)
        {
            var userShortName = userInfo.GetUserInitials();

            // An email whose part before '@' is empty yields empty initials, which become null
            // here.
            return !string.IsNullOrEmpty(userShortName) ? userShortName.ToUpperInvariant() : null;
        }

        public static string? GetUserFullName(this UserInfo userInfo)
        {
            if (!string.IsNullOrWhiteSpace(userInfo.FirstName) && !string.IsNullOrWhiteSpace(userInfo.LastName))
            {
                return $"{userInfo.FirstName} {userInfo.LastName}";
            }

            if (!string.IsNullOrWhiteSpace(userInfo.FirstName))
            {
                return userInfo.FirstName;
            }

            if (!string.IsNullOrWhiteSpace(userInfo.LastName))
            {
                return userInfo.LastName;
            }

            // Falls back to the text before the first '@'; the result is null only when the email
            // is null or empty.
            return !string.IsNullOrEmpty(userInfo.Email) ? userInfo.Email.Split('@')[0] : null;
        }

        private static string? GetUserInitials(this UserInfo userInfo)
        {
            if (!string.IsNullOrWhiteSpace(userInfo.FirstName) && !string.IsNullOrWhiteSpace(userInfo.LastName))
            {
                var firstNameInitial = userInfo.FirstName[0].ToString();
                var lastNameInitial = userInfo.LastName[0].ToString();

                return $"{firstNameInitial}{lastNameInitial}";
            }

            if (!string.IsNullOrWhiteSpace(userInfo.FirstName))
            {
                // With only one name, its first two characters serve as initials: "Ann" gives
                // "An", while a one-letter name is used whole.
                return userInfo.FirstName.Length > 1 ? userInfo.FirstName[0..2] : userInfo.FirstName;
            }

            if (!string.IsNullOrWhiteSpace(userInfo.LastName))
            {
                return userInfo.LastName.Length > 1 ? userInfo.LastName[0..2] : userInfo.LastName;
            }

            if (string.IsNullOrWhiteSpace(userInfo.Email))
            {
                return null;
            }

            // Initials come from the first two dot-separated segments before the '@': "j.doe"
            // gives "jd", upper-cased later to "JD". A single segment gives one letter, and empty
            // segments add nothing.
            var emailSplit = userInfo.Email.Split('@')[0].Split('.');
            var firstNameEmailInitial = emailSplit.Length > 0 ? (emailSplit[0].Length > 0 ? emailSplit[0][..1] : string.Empty) : string.Empty;
            var lastNameEmailInitial = emailSplit.Length > 1 ? (emailSplit[1].Length > 0 ? emailSplit[1][..1] : string.Empty) : string.Empty;

            return $"{firstNameEmailInitial}{lastNameEmailInitial}";
        }
    }
}
