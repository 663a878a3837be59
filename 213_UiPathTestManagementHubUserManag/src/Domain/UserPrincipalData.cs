/*
 * Reads a signed-in user's identity fields from a ClaimsPrincipal once, at construction, falling
 * back to other claim names where the first one is missing. It then compares them with a stored
 * UserDto to report whether that record differs.
 */
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;
using System.Security.Claims;

namespace UiPath.TestManagementHub.UserManagement.Domain
{
    public class UserPrincipalData
    {
        public UserPrincipalData(ClaimsPrincipal principal)
        {
            UserKey = principal.FindFirstValue(ClaimTypes.NameIdentifier);
            Issuer = principal.FindFirstValue("iss");
            // Uses the name claim only when preferred_username is absent; an empty
            // preferred_username is kept as it is.
            UserName = principal.FindFirstValue("preferred_username") ?? principal.FindFirstValue("name");
            GivenName = principal.FindFirstValue(ClaimTypes.GivenName);

            if (string.IsNullOrEmpty(GivenName))
            {
                GivenName = principal.FindFirstValue("first_name");
            }

            Surname = principal.FindFirstValue(ClaimTypes.Surname);

            if (string.IsNullOrEmpty(Surname))
            {
                Surname = principal.FindFirstValue("last_name");
            }

            Email = principal.FindFirstValue(ClaimTypes.Email);
            PartitionKey = principal.FindFirstValue("prt_id");
        }

        public string UserKey { get; }
        public string Issuer { get; }
        public string UserName { get; }
        public string GivenName { get; }
        public string Surname { get; }
        public string Email { get; }
        public string PartitionKey { get; }

        /// <summary>
        /// Returns true when there is no stored user; otherwise returns true if any of provider id,
        /// admin flag, surname, given name or email differs. The string comparisons are ordinal and
        /// case-sensitive, and UserName is never compared.
        /// </summary>
        public bool HasChanged(UserDto user, Guid identityProviderId, bool isAdmin)
        {
            if (user is null)
                return true;

            return identityProviderId != user.IdentityProviderId ||
                   isAdmin != user.IsAdmin ||
                   (Surname != user.LastName) ||
                   (GivenName != user.FirstName) ||
                   (Email != user.Email);
        }
    }
}
