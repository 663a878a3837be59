using System;
using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Class TenantProvisioningDeleteResponse
    /// </summary>
    public partial class TenantProvisioningDeleteResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TenantProvisioningDeleteResponse" /> class.
        /// </summary>
        public TenantProvisioningDeleteResponse()
        {
            // Every field is nullable and stays null until it is set or filled in from the
            // response.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TenantProvisioningDeleteResponse" /> class.
        /// </summary>
        /// <param name="tenantId">TenantId.</param>
        /// <param name="serviceType">serviceType.</param>
        /// <param name="isHardDelete">IsHardDelete.</param>
        /// <param name="status">Status.</param>
        public TenantProvisioningDeleteResponse(System.Guid? tenantId = default(System.Guid?), string serviceType = default(string), bool? isHardDelete = default(bool?), TenantProvisioningState? status = default(TenantProvisioningState?))
        {
            // All four values are optional, so a response may come back with any of them missing.
            TenantId = tenantId;
            ServiceType = serviceType;
            // A null IsHardDelete means the service did not report the delete kind; it does not
            // mean false.
            IsHardDelete = isHardDelete;
            // Status reuses TenantProvisioningState, so a value that cannot be read shows up as
            // null.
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
        /// Gets or Sets IsHardDelete
        /// </summary>
        [JsonProperty(PropertyName = "IsHardDelete")]
        public bool? IsHardDelete { get; set; }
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
