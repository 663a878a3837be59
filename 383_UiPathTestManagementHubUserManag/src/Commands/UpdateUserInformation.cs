/*
 * Command that carries a user's profile keyed by identity provider Guid: user name, first and last
 * name, email, active and admin flags, and an optional identity object type. Type here is an alias
 * for the platform's IdentityObjectType enum.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;
using Type = UiPath.Platform.Rbac.Enums.IdentityObjectType;

namespace UiPath.TestManagementHub.UserManagement.Abstractions.Commands
{
    public class UpdateUserInformation : CommandBase
    {
        public Guid IdentityProviderId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public bool IsAdmin { get; set; }

        public Type? ObjectType { get; set; }

        public bool IsActive { get; set; }

        public string UserName { get; set; }
    }
}
