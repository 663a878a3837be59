using System;
using UiPath.IdentityServer.Web.Attributes;

namespace UiPath.IdentityServer.Web.Application.Commands.User
{
    /// <summary>
    /// Nullable and reference members are left unchanged when omitted. An empty email passes
    /// validation.
    /// </summary>
    public class UpdateUserCommand
    {
        public string Name { get; set; }

        public string Surname { get; set; }

        [AllowEmptyEmailAddress(allowEmptyValue: true)]
        public string Email { get; set; }

        public bool? IsActive { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// List of group ids to add the user to
        /// </summary>
        public Guid[] GroupIDsToAdd { get; set; }

        /// <summary>
        /// List of group ids to remove the user from
        /// </summary>
        public Guid[] GroupIDsToRemove { get; set; }

        /// <summary>
        /// Null leaves the current value unchanged.
        /// </summary>
        public bool? BypassBasicAuthRestriction { get; set; }

        public bool? InvitationAccepted { get; set; }
    }
}
