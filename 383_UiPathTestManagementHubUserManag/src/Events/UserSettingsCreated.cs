/*
 * Event raised with the user's Guid once that user's settings have been created.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.UserManagement.Abstractions.Events
{
    public class UserSettingsCreated : EventBase
    {
        [JsonProperty]
        public Guid Id { get; set; }
    }
}
