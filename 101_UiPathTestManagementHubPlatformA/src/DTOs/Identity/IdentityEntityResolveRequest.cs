/*
 * Names one entity by id and type string; Newtonsoft.Json writes these as entityId and entityType.
 */
namespace UiPath.TestManagementHub.Platform.Abstractions.DTOs.Identity
{
    using Newtonsoft.Json;
    using System;
    public class IdentityEntityResolveRequest
    {
        [JsonProperty("entityId")]
        public Guid EntityId { get; set; }

        [JsonProperty("entityType")]
        public string EntityType { get; set; }
    }
}
