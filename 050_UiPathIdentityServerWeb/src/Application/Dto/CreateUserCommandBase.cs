/*
 * Holds the user fields common to single and batch creation; CreateUserCommand extends it, and
 * CreateUsersCommand holds a list of it.
 */
using System;
using UiPath.IdentityServer.Infrastructure.Data.Enums;
using UiPath.IdentityServer.Web.Attributes;

namespace UiPath.IdentityServer.Web.Application.Dto
{
    /// <summary>
    /// Base class for CreateUserCommand and CreateUsersCommand
    /// </summary>
    public class CreateUserCommandBase
    {
        public Guid? Id { get; set; }
        public string UserName { get; set; }

        /// <summary>
        /// An empty string passes validation, but any non-empty value must still pass the email
        /// address check.
        /// </summary>
        [AllowEmptyEmailAddress(allowEmptyValue: true)]
        public string Email { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public UserType Type { get; set; }
        public bool BypassBasicAuthRestriction { get; set; }
        public long? LegacyId { get; set; }
        public bool InvitationAccepted { get; set; }
    }
}
