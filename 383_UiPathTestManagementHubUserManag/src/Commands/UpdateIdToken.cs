/*
 * Command that pairs a Guid with a new ID token to record for it.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.UserManagement.Abstractions.Commands
{
    public class UpdateIdToken : CommandBase
    {
        public Guid Id { get; set; }

        public string IdToken { get; set; }
    }
}
