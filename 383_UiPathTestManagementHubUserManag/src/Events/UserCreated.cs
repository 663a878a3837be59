/*
 * Event announcing a newly created user by Guid and user name, both marked for serialization.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.UserManagement.Abstractions.Events
{
    public class UserCreated : EventBase
    {
        [JsonProperty]
        public Guid Id { get; set; }

        [JsonProperty]
        public string UserName { get; set; }
    }
}
