using System;
using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Class TenantProvisioningUpdateRequest
    /// </summary>
    public partial class TenantProvisioningUpdateRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TenantProvisioningUpdateRequest" /> class.
        /// </summary>
        public TenantProvisioningUpdateRequest()
        {
            // All fields stay null with this constructor.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TenantProvisioningUpdateRequest" /> class.
        /// </summary>
        /// <param name="callbackUrl">Callback URL.</param>
        /// <param name="updatedTime">Time of change (defaults to current time).</param>
        /// <param name="status">Status.</param>
        /// <param name="organizationId">Need to fill for tenant resources - identifies the tenant on which the operation should be executed.</param>
        public TenantProvisioningUpdateRequest(string callbackUrl = default(string), System.DateTime? updatedTime = default(System.DateTime?), TenantProvisioningState? status = default(TenantProvisioningState?), System.Guid? organizationId = default(System.Guid?))
        {
            // CallbackUrl is stored as given, with no check of its form.
            CallbackUrl = callbackUrl;
            // A null UpdatedTime means no time was given; the defaulting to the current time
            // described in the documentation is not done in this class.
            UpdatedTime = updatedTime;
            // Status is nullable, so leaving it out sends no state at all rather than the enum's
            // first value.
            Status = status;
            // OrganizationId is optional here even though the documentation asks for it on tenant
            // resources.
            OrganizationId = organizationId;
            CustomInit();
        }
    
        /// <summary>
        /// Callback URL
        /// </summary>
        /// <value>Callback URL</value>
        [JsonProperty(PropertyName = "CallbackUrl")]
        public string CallbackUrl { get; set; }
        /// <summary>
        /// Time of change (defaults to current time)
        /// </summary>
        /// <value>Time of change (defaults to current time)</value>
        [JsonProperty(PropertyName = "UpdatedTime")]
        public System.DateTime? UpdatedTime { get; set; }
        /// <summary>
        /// Gets or Sets Status
        /// </summary>
        [JsonProperty(PropertyName = "Status")]
        public TenantProvisioningState? Status { get; set; }
        /// <summary>
        /// Need to fill for tenant resources - identifies the tenant on which the operation should be
        /// executed.
        /// </summary>
        /// <value>Need to fill for tenant resources - identifies the tenant on which the operation should be
        /// executed.</value>
        [JsonProperty(PropertyName = "OrganizationId")]
        public System.Guid? OrganizationId { get; set; }
        /// <summary>
        /// Executes custom initialization.
        /// </summary>
        partial void CustomInit();
    }
}
