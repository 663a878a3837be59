/*
 * Carries the changes for editing a machine pool, and MachinePoolsEditPoolParameters wraps one of
 * these under a lowercase "request" key. Every constructor argument is optional and defaults to
 * null, so a caller may set any subset of fields. The type has no Hosting, Provisioning,
 * PublicIpType or VnetAddressSpace properties, so those creation-time values cannot be expressed
 * through it.
 */
namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public partial class MachinePoolEditRequest
    {
        /// <summary>
        /// Initializes a new instance of the MachinePoolEditRequest class.
        /// </summary>
        public MachinePoolEditRequest()
        {
            // Newtonsoft.Json uses this constructor by default. CustomInit therefore runs before
            // any JSON value is assigned.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the MachinePoolEditRequest class.
        /// </summary>
        /// <param name="sizeCap">MachinePoolEditRequest</param>
        /// <param name="subscriptionKey">MachinePoolEditRequest</param>
        /// <param name="resourceGroup">MachinePoolEditRequest</param>
        /// <param name="size">MachinePoolEditRequest</param>
        /// <param name="sizeGroup">MachinePoolEditRequest</param>
        /// <param name="image">MachinePoolEditRequest</param>
        /// <param name="snapshotKey">MachinePoolEditRequest</param>
        /// <param name="vpnGatewayKey">MachinePoolEditRequest</param>
        /// <param name="subnet">MachinePoolEditRequest</param>
        /// <param name="location">MachinePoolEditRequest</param>
        /// <param name="machineIds">MachinePoolEditRequest</param>
        /// <param name="costProfile">MachinePoolEditRequest</param>
        /// <param name="maintenanceWindow">MachinePoolEditRequest</param>
        public MachinePoolEditRequest(int? sizeCap = default(int?), System.Guid? subscriptionKey = default(System.Guid?), string resourceGroup = default(string), string size = default(string), SizeGroup? sizeGroup = default(SizeGroup?), string image = default(string), System.Guid? snapshotKey = default(System.Guid?), System.Guid? vpnGatewayKey = default(System.Guid?), string subnet = default(string), string location = default(string), IList<string> machineIds = default(IList<string>), CostProfile? costProfile = default(CostProfile?), MaintenanceWindowDefinition maintenanceWindow = default(MaintenanceWindowDefinition))
        {
            // Values are stored as given with no checks. A null here cannot be told apart from a
            // field the caller chose not to set.
            SizeCap = sizeCap;
            SubscriptionKey = subscriptionKey;
            ResourceGroup = resourceGroup;
            Size = size;
            SizeGroup = sizeGroup;
            Image = image;
            SnapshotKey = snapshotKey;
            VpnGatewayKey = vpnGatewayKey;
            Subnet = subnet;
            Location = location;
            // The caller's list is stored by reference rather than copied. Later changes to it
            // show through this request.
            MachineIds = machineIds;
            CostProfile = costProfile;
            MaintenanceWindow = maintenanceWindow;
            // Kept last so any CustomInit implementation sees every assigned value and can
            // override it.
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting
        /// defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// SizeCap is nullable, so leaving it unset is distinct from asking for zero.
        /// </summary>
        [JsonProperty(PropertyName = "SizeCap")]
        public int? SizeCap { get; set; }

        [JsonProperty(PropertyName = "SubscriptionKey")]
        public System.Guid? SubscriptionKey { get; set; }

        [JsonProperty(PropertyName = "ResourceGroup")]
        public string ResourceGroup { get; set; }

        [JsonProperty(PropertyName = "Size")]
        public string Size { get; set; }

        [JsonProperty(PropertyName = "SizeGroup")]
        public SizeGroup? SizeGroup { get; set; }

        [JsonProperty(PropertyName = "Image")]
        public string Image { get; set; }

        [JsonProperty(PropertyName = "SnapshotKey")]
        public System.Guid? SnapshotKey { get; set; }

        [JsonProperty(PropertyName = "VpnGatewayKey")]
        public System.Guid? VpnGatewayKey { get; set; }

        [JsonProperty(PropertyName = "Subnet")]
        public string Subnet { get; set; }

        [JsonProperty(PropertyName = "Location")]
        public string Location { get; set; }

        /// <summary>
        /// MachineIds holds plain string identifiers, as in the creation request.
        /// </summary>
        [JsonProperty(PropertyName = "MachineIds")]
        public IList<string> MachineIds { get; set; }

        [JsonProperty(PropertyName = "CostProfile")]
        public CostProfile? CostProfile { get; set; }

        /// <summary>
        /// Changing the maintenance window means supplying a whole MaintenanceWindowDefinition
        /// object, because this type has no separate properties for the window's fields.
        /// </summary>
        [JsonProperty(PropertyName = "MaintenanceWindow")]
        public MaintenanceWindowDefinition MaintenanceWindow { get; set; }

    }
}
