/*
 * Command that links the record with the given Id to a TmEntityId. Both are Guids, bound to id and
 * tmEntityId.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands
{
    public class UpdateTmEntityId : Common.Messaging.CommandBase
    {
        [JsonProperty(PropertyName = "id")]
        public Guid Id { get; set; }
        [JsonProperty(PropertyName = "tmEntityId")]
        public Guid TmEntityId { get; set; }
    }
}
