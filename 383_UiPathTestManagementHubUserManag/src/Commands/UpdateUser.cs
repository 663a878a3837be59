/*
 * Command that sets a user's active, requested-access and admin flags by Guid; all three are plain
 * booleans, so any flag left unset is false.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.UserManagement.Abstractions.Commands
{
    public class UpdateUser : CommandBase
    {
        public Guid Id { get; set; }

        public bool IsActive { get; set; }

        public bool HasRequestedAccess { get; set; }

        public bool IsAdmin { get; set; }
    }
}
