using System;
using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Class TenantProvisioningUpdateResponse
    /// </summary>
    public partial class TenantProvisioningUpdateResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TenantProvisioningUpdateResponse" /> class.
        /// </summary>
        public TenantProvisioningUpdateResponse()
        {
            // Every field stays null until it is set or filled in from the response.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TenantProvisioningUpdateResponse" /> class.
        /// </summary>
        /// <param name="tenantId">TenantId.</param>
        /// <param name="serviceType">serviceType.</param>
        /// <param name="status">Status.</param>
        public TenantProvisioningUpdateResponse(System.Guid? tenantId = default(System.Guid?), string serviceType = default(string), TenantProvisioningState? status = default(TenantProvisioningState?))
        {
            // All three values are optional and may be absent in a response.
            TenantId = tenantId;
            ServiceType = serviceType;
            // A state that cannot be read, or one not present in the response, shows up as a null
            // Status.
            Status = status;
            CustomInit();
        }
    
        /// <summary>
        /// Gets or Sets TenantId
        /// </summary>
        [JsonProperty(PropertyName = "TenantId")]
        public System.Guid? TenantId { get; set; }
        /// <summary>
        /// Gets or Sets ServiceType
        /// </summary>
        [JsonProperty(PropertyName = "ServiceType")]
        public string ServiceType { get; set; }
        /// <summary>
        /// Gets or Sets Status
        /// </summary>
        [JsonProperty(PropertyName = "Status")]
        public TenantProvisioningState? Status { get; set; }
        /// <summary>
        /// Executes custom initialization.
        /// </summary>
        partial void CustomInit();
    }
}
