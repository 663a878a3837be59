/*
 * Command naming a connector entity to delete only by its Guid Id, serialized as id.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands
{
    public class DeleteConnectorEntity : CommandBase
    {
        [JsonProperty(PropertyName = "id")]
        public Guid Id { get; set; }
    }
}
