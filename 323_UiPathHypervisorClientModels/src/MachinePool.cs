/*
 * Holds one machine pool as a mutable record whose JSON keys, set through JsonProperty, match the
 * property names exactly. Either constructor ends by calling CustomInit, so a partial
 * implementation elsewhere can adjust values; if there is none, the call does nothing. The full
 * constructor requires the key, both timestamps, hosting, provisioning and the latest spec key,
 * and lets every other field default to null. Related items such as the subscription, image,
 * region and active machines are held as nested objects rather than as identifiers.
 */
namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Describes object of type MachinePool.
    /// </summary>
    public partial class MachinePool
    {
        /// <summary>
        /// Initializes a new instance of the MachinePool class.
        /// </summary>
        public MachinePool()
        {
            // Newtonsoft.Json uses a public parameterless constructor by default when reading
            // JSON. In that case CustomInit runs before any JSON value is assigned, so it cannot
            // see those values.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the MachinePool class.
        /// </summary>
        /// <param name="key">MachinePool</param>
        /// <param name="insertedDateTime">MachinePool</param>
        /// <param name="updatedDateTime">MachinePool</param>
        /// <param name="hosting">MachinePool</param>
        /// <param name="provisioning">MachinePool</param>
        /// <param name="latestSpecKey">MachinePool</param>
        /// <param name="sizeCap">MachinePool</param>
        /// <param name="size">MachinePool</param>
        /// <param name="publicIpType">MachinePool</param>
        /// <param name="maintenanceWindow">MachinePool</param>
        /// <param name="snapshot">MachinePool</param>
        /// <param name="snapshotKey">MachinePool</param>
        /// <param name="vpnGatewayKey">MachinePool</param>
        /// <param name="vnetAddressSpace">MachinePool</param>
        /// <param name="vpnGatewayConnectionState">MachinePool</param>
        /// <param name="sizeGroup">MachinePool</param>
        /// <param name="costProfile">MachinePool</param>
        /// <param name="subscription">MachinePool</param>
        /// <param name="image">MachinePool</param>
        /// <param name="resourceGroup">MachinePool</param>
        /// <param name="region">MachinePool</param>
        /// <param name="subnet">MachinePool</param>
        /// <param name="activeMachines">MachinePool</param>
        public MachinePool(System.Guid key, System.DateTime insertedDateTime, System.DateTime updatedDateTime, Hosting hosting, Provisioning provisioning, System.Guid latestSpecKey, int? sizeCap = default(int?), string size = default(string), PublicIpType? publicIpType = default(PublicIpType?), MaintenanceWindow maintenanceWindow = default(MaintenanceWindow), Snapshot snapshot = default(Snapshot), System.Guid? snapshotKey = default(System.Guid?), System.Guid? vpnGatewayKey = default(System.Guid?), string vnetAddressSpace = default(string), VpnGatewayConnectionState? vpnGatewayConnectionState = default(VpnGatewayConnectionState?), SizeGroup? sizeGroup = default(SizeGroup?), CostProfile? costProfile = default(CostProfile?), CloudServiceSubscription subscription = default(CloudServiceSubscription), Image image = default(Image), ResourceGroup resourceGroup = default(ResourceGroup), Region region = default(Region), Subnet subnet = default(Subnet), IList<MachineInfo> activeMachines = default(IList<MachineInfo>))
        {
            // Assignment order does not follow parameter order; for example, LatestSpecKey is set
            // after SizeGroup. These are plain auto-properties, so the order has no effect, and
            // new fields can go anywhere before CustomInit.
            Key = key;
            InsertedDateTime = insertedDateTime;
            UpdatedDateTime = updatedDateTime;
            SizeCap = sizeCap;
            Size = size;
            Hosting = hosting;
            Provisioning = provisioning;
            PublicIpType = publicIpType;
            MaintenanceWindow = maintenanceWindow;
            // Snapshot and SnapshotKey are taken independently. Nothing here checks that the key
            // matches the nested snapshot, and either may be null.
            Snapshot = snapshot;
            SnapshotKey = snapshotKey;
            VpnGatewayKey = vpnGatewayKey;
            VnetAddressSpace = vnetAddressSpace;
            VpnGatewayConnectionState = vpnGatewayConnectionState;
            SizeGroup = sizeGroup;
            LatestSpecKey = latestSpecKey;
            CostProfile = costProfile;
            Subscription = subscription;
            Image = image;
            ResourceGroup = resourceGroup;
            Region = region;
            Subnet = subnet;
            // The caller's list is stored by reference, not copied, so later changes to it show
            // through this pool. A null list stays null rather than becoming empty.
            ActiveMachines = activeMachines;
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
        /// Key, both timestamps and LatestSpecKey are non-nullable. When they are absent from JSON
        /// they keep their type's default instead of null, so a missing value cannot be told apart
        /// from a default one.
        /// </summary>
        [JsonProperty(PropertyName = "Key")]
        public System.Guid Key { get; set; }

        [JsonProperty(PropertyName = "InsertedDateTime")]
        public System.DateTime InsertedDateTime { get; set; }

        [JsonProperty(PropertyName = "UpdatedDateTime")]
        public System.DateTime UpdatedDateTime { get; set; }

        /// <summary>
        /// SizeCap is an optional integer and Size is free text. The model enforces no range on
        /// either and no relation between them.
        /// </summary>
        [JsonProperty(PropertyName = "SizeCap")]
        public int? SizeCap { get; set; }

        [JsonProperty(PropertyName = "Size")]
        public string Size { get; set; }

        [JsonProperty(PropertyName = "Hosting")]
        public Hosting Hosting { get; set; }

        [JsonProperty(PropertyName = "Provisioning")]
        public Provisioning Provisioning { get; set; }

        [JsonProperty(PropertyName = "PublicIpType")]
        public PublicIpType? PublicIpType { get; set; }

        /// <summary>
        /// Unlike the MaintenanceWindowDefinition used by the request types, this MaintenanceWindow
        /// type also carries NextExecutionTime.
        /// </summary>
        [JsonProperty(PropertyName = "MaintenanceWindow")]
        public MaintenanceWindow MaintenanceWindow { get; set; }

        [JsonProperty(PropertyName = "Snapshot")]
        public Snapshot Snapshot { get; set; }

        [JsonProperty(PropertyName = "SnapshotKey")]
        public System.Guid? SnapshotKey { get; set; }

        [JsonProperty(PropertyName = "VpnGatewayKey")]
        public System.Guid? VpnGatewayKey { get; set; }

        [JsonProperty(PropertyName = "VnetAddressSpace")]
        public string VnetAddressSpace { get; set; }

        [JsonProperty(PropertyName = "VpnGatewayConnectionState")]
        public VpnGatewayConnectionState? VpnGatewayConnectionState { get; set; }

        [JsonProperty(PropertyName = "SizeGroup")]
        public SizeGroup? SizeGroup { get; set; }

        [JsonProperty(PropertyName = "LatestSpecKey")]
        public System.Guid LatestSpecKey { get; set; }

        [JsonProperty(PropertyName = "CostProfile")]
        public CostProfile? CostProfile { get; set; }

        /// <summary>
        /// The creation and edit requests pass a subscription key and plain strings for image,
        /// resource group, subnet and location. A pool instead holds full Subscription, Image,
        /// ResourceGroup, Region and Subnet objects.
        /// </summary>
        [JsonProperty(PropertyName = "Subscription")]
        public CloudServiceSubscription Subscription { get; set; }

        [JsonProperty(PropertyName = "Image")]
        public Image Image { get; set; }

        [JsonProperty(PropertyName = "ResourceGroup")]
        public ResourceGroup ResourceGroup { get; set; }

        [JsonProperty(PropertyName = "Region")]
        public Region Region { get; set; }

        [JsonProperty(PropertyName = "Subnet")]
        public Subnet Subnet { get; set; }

        [JsonProperty(PropertyName = "ActiveMachines")]
        public IList<MachineInfo> ActiveMachines { get; set; }

    }
}
