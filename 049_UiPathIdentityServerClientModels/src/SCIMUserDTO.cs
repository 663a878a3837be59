namespace UiPath.IdentityServer.Client.Models
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// A user as the SCIM endpoints of the service exchange it.
    /// </summary>
    public partial class SCIMUserDTO
    {
        [JsonProperty(PropertyName = "schemas")]
        public IList<string> Schemas { get; set; }

        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "externalId")]
        public string ExternalId { get; set; }

        [JsonProperty(PropertyName = "userName")]
        public string UserName { get; set; }

        [JsonProperty(PropertyName = "active")]
        public bool? Active { get; set; }
    }
}
