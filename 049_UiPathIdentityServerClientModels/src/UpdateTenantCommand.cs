/*
 * Carries just two nullable tenant flags, isActive and enableBasicAuth, as a Json.NET-mapped
 * model. Both stay null unless they are passed to the constructor or set afterwards.
 */
using Newtonsoft.Json;

namespace UiPath.IdentityServer.Client.Models
{
    public class UpdateTenantCommand
    {
        public UpdateTenantCommand()
        {
        }
        public UpdateTenantCommand(bool? isActive = default, bool? enableBasicAuth = default)
        {
            IsActive = isActive;
            EnableBasicAuth = enableBasicAuth;
        }

        [JsonProperty(PropertyName = "isActive")]
        public bool? IsActive { get; set; }

        [JsonProperty(PropertyName = "enableBasicAuth")]
        public bool? EnableBasicAuth { get; set; }
    }
}
