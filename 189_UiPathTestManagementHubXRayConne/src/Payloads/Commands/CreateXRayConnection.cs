/*
 * Command payload for creating a connection, identified by Id and tied to a project through
 * ProjectId as part of IProjectAware. Bare JsonProperty attributes keep each C# property name as
 * its JSON name. Unlike the configuration command, it has no ClientId, ClientSecret or Type.
 */
using System;

using Newtonsoft.Json;

using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.XRay.Connector.Payloads.Commands
{
    public class CreateXRayConnection : CommandBase, IProjectAware
    {
        [JsonProperty]
        public Guid Id { get; set; }

        [JsonProperty]
        public string ServerUrl { get; set; }

        [JsonProperty]
        public string WebUrl { get; set; }

        [JsonProperty]
        public string Username { get; set; }

        [JsonProperty]
        public string Password { get; set; }

        [JsonProperty]
        public string CloudApiToken { get; set; }

        [JsonProperty]
        public string ProjectKey { get; set; }

        [JsonProperty]
        public Guid ProjectId { get; set; }

        [JsonProperty]
        public string Token { get; set; }
    }
}
