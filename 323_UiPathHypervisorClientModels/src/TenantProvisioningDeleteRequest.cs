using System;
using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Class TenantProvisioningDeleteRequest
    /// </summary>
    public partial class TenantProvisioningDeleteRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TenantProvisioningDeleteRequest" /> class.
        /// </summary>
        public TenantProvisioningDeleteRequest()
        {
            // All fields stay null here, so a request built this way leaves every value for the
            // service to decide.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TenantProvisioningDeleteRequest" /> class.
        /// </summary>
        /// <param name="callbackUrl">Callback URL.</param>
        /// <param name="deletionTime">Schedule deletion time (UTC). Defaults to current time.</param>
        /// <param name="isHardDelete">IsHardDelete.</param>
        /// <param name="organizationId">Need to fill for tenant resources - identifies the tenant on which the operation should be executed.</param>
        public TenantProvisioningDeleteRequest(string callbackUrl = default(string), System.DateTime? deletionTime = default(System.DateTime?), bool? isHardDelete = default(bool?), System.Guid? organizationId = default(System.Guid?))
        {
            // CallbackUrl is stored as plain text with no check of its form.
            CallbackUrl = callbackUrl;
            // A null DeletionTime means no time was given; the defaulting to the current time
            // described in the documentation is not done in this class.
            DeletionTime = deletionTime;
            // IsHardDelete is nullable, so leaving it out is different from sending false.
            IsHardDelete = isHardDelete;
            // OrganizationId is optional here even though the documentation asks for it on tenant
            // resources; no check enforces that.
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
        /// Schedule deletion time (UTC). Defaults to current time.
        /// </summary>
        /// <value>Schedule deletion time (UTC). Defaults to current time.</value>
        [JsonProperty(PropertyName = "DeletionTime")]
        public System.DateTime? DeletionTime { get; set; }
        /// <summary>
        /// Gets or Sets IsHardDelete
        /// </summary>
        [JsonProperty(PropertyName = "IsHardDelete")]
        public bool? IsHardDelete { get; set; }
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
