namespace UiPath.IdentityServer.Client.Models
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// A group as the SCIM endpoints of the service exchange it.
    /// </summary>
    public partial class SCIMGroupDTO
    {
        [JsonProperty(PropertyName = "schemas")]
        public IList<string> Schemas { get; set; }

        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "externalId")]
        public string ExternalId { get; set; }

        [JsonProperty(PropertyName = "displayName")]
        public string DisplayName { get; set; }

        [JsonProperty(PropertyName = "members")]
        public IList<string> Members { get; set; }
    }
}
