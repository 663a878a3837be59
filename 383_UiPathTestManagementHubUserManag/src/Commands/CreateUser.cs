/*
 * Defines the command message that carries the profile of a user to be created: identity provider,
 * active and admin flags, source, names, email and an optional identity object type. Every
 * property is marked for Newtonsoft serialization under its own name.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;
using Type = UiPath.Platform.Rbac.Enums.IdentityObjectType;

namespace UiPath.TestManagementHub.UserManagement.Abstractions.Commands
{
    public class CreateUser : CommandBase
    {
        [JsonProperty]
        public string UserName { get; set; }

        [JsonProperty]
        public Guid IdentityProviderId { get; set; }

        [JsonProperty]
        public bool IsActive { get; set; }

        [JsonProperty]
        public string Source { get; set; }

        [JsonProperty]
        public bool IsAdmin { get; set; }

        [JsonProperty]
        public string FirstName { get; set; }

        [JsonProperty]
        public string LastName { get; set; }

        [JsonProperty]
        public string Email { get; set; }

        [JsonProperty]
        public Type? ObjectType { get; set; }
    }
}
