using Newtonsoft.Json;

namespace UiPath.IdentityServer.Client.Models
{
    /// <summary>
    /// Body for creating a tenant, or updating the one with the same global id.
    /// </summary>
    public class CreateTenantCommand
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "globalId")]
        public System.Guid? GlobalId { get; set; }

        [JsonProperty(PropertyName = "isActive")]
        public bool? IsActive { get; set; }

        [JsonProperty(PropertyName = "enableBasicAuth")]
        public bool? EnableBasicAuth { get; set; }
    }
}
