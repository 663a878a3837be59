/*
 * Command that sets a user's language and JSON settings by Guid, with the same fields as
 * CreateUserData but no JSON attributes.
 */
using System;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.UserManagement.Abstractions.Commands
{
    public class UpdateUserData : CommandBase
    {
        public Guid Id { get; set; }
        public string Language { get; set; }
        public JObject Settings { get; set; }
    }
}
