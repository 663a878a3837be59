namespace UiPath.IdentityServer.Client.Models
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// The body of a SCIM group creation.
    /// </summary>
    public partial class CreateGroupCommandSCIM
    {
        [JsonProperty(PropertyName = "schemas")]
        public IList<string> Schemas { get; set; }

        [JsonProperty(PropertyName = "externalId")]
        public string ExternalId { get; set; }

        [JsonProperty(PropertyName = "displayName")]
        public string DisplayName { get; set; }
    }
}
