/*
 * Carries the fields for creating a machine pool, and MachinePoolsCreateNewPoolParameters wraps
 * one of these under a lowercase "request" key. JSON keys match the property names. Hosting and
 * Provisioning are the only required constructor arguments; every other argument defaults to null,
 * so a caller sets only what it needs. Other resources are named by key or by string here, not by
 * nested objects as in MachinePool.
 */
namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public partial class MachinePoolCreationRequest
    {
        /// <summary>
        /// Initializes a new instance of the MachinePoolCreationRequest class.
        /// </summary>
        public MachinePoolCreationRequest()
        {
            // This constructor skips the required Hosting and Provisioning arguments. An instance
            // built this way has them only if the caller or the JSON reader sets them afterwards.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the MachinePoolCreationRequest class.
        /// </summary>
        /// <param name="hosting">MachinePoolCreationRequest</param>
        /// <param name="sizeCap">MachinePoolCreationRequest</param>
        /// <param name="provisioning">MachinePoolCreationRequest</param>
        /// <param name="publicIpType">MachinePoolCreationRequest</param>
        /// <param name="maintenanceWindow">MachinePoolCreationRequest</param>
        /// <param name="subscriptionKey">MachinePoolCreationRequest</param>
        /// <param name="resourceGroup">MachinePoolCreationRequest</param>
        /// <param name="size">MachinePoolCreationRequest</param>
        /// <param name="sizeGroup">MachinePoolCreationRequest</param>
        /// <param name="image">MachinePoolCreationRequest</param>
        /// <param name="snapshotKey">MachinePoolCreationRequest</param>
        /// <param name="vpnGatewayKey">MachinePoolCreationRequest</param>
        /// <param name="vnetAddressSpace">MachinePoolCreationRequest</param>
        /// <param name="subnet">MachinePoolCreationRequest</param>
        /// <param name="location">MachinePoolCreationRequest</param>
        /// <param name="costProfile">MachinePoolCreationRequest</param>
        /// <param name="machineIds">MachinePoolCreationRequest</param>
        public MachinePoolCreationRequest(Hosting hosting, Provisioning provisioning, int? sizeCap = default(int?), PublicIpType? publicIpType = default(PublicIpType?), MaintenanceWindowDefinition maintenanceWindow = default(MaintenanceWindowDefinition), System.Guid? subscriptionKey = default(System.Guid?), string resourceGroup = default(string), string size = default(string), SizeGroup? sizeGroup = default(SizeGroup?), string image = default(string), System.Guid? snapshotKey = default(System.Guid?), System.Guid? vpnGatewayKey = default(System.Guid?), string vnetAddressSpace = default(string), string subnet = default(string), string location = default(string), CostProfile? costProfile = default(CostProfile?), IList<string> machineIds = default(IList<string>))
        {
            // Values are stored without any validation. A negative SizeCap, an empty Size, or an
            // unrecognized Location string all pass through unchanged.
            SizeCap = sizeCap;
            Hosting = hosting;
            Provisioning = provisioning;
            PublicIpType = publicIpType;
            // Uses MaintenanceWindowDefinition, which has no NextExecutionTime; that value appears
            // only on the MaintenanceWindow held by a MachinePool.
            MaintenanceWindow = maintenanceWindow;
            // SubscriptionKey, ResourceGroup, Image, Subnet and Location identify other resources
            // by key or string. A MachinePool holds the matching data as Subscription,
            // ResourceGroup, Image, Subnet and Region objects.
            SubscriptionKey = subscriptionKey;
            ResourceGroup = resourceGroup;
            Size = size;
            SizeGroup = sizeGroup;
            Image = image;
            SnapshotKey = snapshotKey;
            VpnGatewayKey = vpnGatewayKey;
            VnetAddressSpace = vnetAddressSpace;
            Subnet = subnet;
            Location = location;
            CostProfile = costProfile;
            // The list reference is kept, not copied, so changes the caller makes before
            // serialization are what the serializer sees.
            MachineIds = machineIds;
            // Called last so any CustomInit implementation sees every argument already assigned.
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting
        /// defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// SizeCap is nullable, so leaving it unset is distinct from passing zero.
        /// </summary>
        [JsonProperty(PropertyName = "SizeCap")]
        public int? SizeCap { get; set; }

        [JsonProperty(PropertyName = "Hosting")]
        public Hosting Hosting { get; set; }

        [JsonProperty(PropertyName = "Provisioning")]
        public Provisioning Provisioning { get; set; }

        [JsonProperty(PropertyName = "PublicIpType")]
        public PublicIpType? PublicIpType { get; set; }

        [JsonProperty(PropertyName = "MaintenanceWindow")]
        public MaintenanceWindowDefinition MaintenanceWindow { get; set; }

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

        [JsonProperty(PropertyName = "VnetAddressSpace")]
        public string VnetAddressSpace { get; set; }

        [JsonProperty(PropertyName = "Subnet")]
        public string Subnet { get; set; }

        [JsonProperty(PropertyName = "Location")]
        public string Location { get; set; }

        [JsonProperty(PropertyName = "CostProfile")]
        public CostProfile? CostProfile { get; set; }

        /// <summary>
        /// MachineIds holds plain string identifiers, unlike the MachineInfo objects a MachinePool
        /// lists in ActiveMachines.
        /// </summary>
        [JsonProperty(PropertyName = "MachineIds")]
        public IList<string> MachineIds { get; set; }

    }
}
