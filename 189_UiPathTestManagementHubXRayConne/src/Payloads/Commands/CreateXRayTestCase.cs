/*
 * Command payload linking a Jira issue, given by numeric JiraId and JiraKey, to a connection and a
 * project, with C# names kept in JSON.
 */
using System;

using Newtonsoft.Json;

using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.XRay.Connector.Payloads.Commands
{
    public class CreateXRayTestCase: CommandBase
    {
        [JsonProperty]
        public Guid ConnectionId { get; set; }

        [JsonProperty]
        public int JiraId { get; set; }

        [JsonProperty]
        public string JiraKey { get; set; }

        [JsonProperty]
        public Guid TmProjectId { get; set; }
    }
}
