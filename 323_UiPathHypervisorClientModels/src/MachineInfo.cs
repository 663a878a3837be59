namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    /// <summary>
    /// Describes object of type Machine.
    /// </summary>
    public partial class MachineInfo
    {
        /// <summary>
        /// Initializes a new instance of the MachineInfo class.
        /// </summary>
        public MachineInfo()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the MachineInfo class.
        /// </summary>
        /// <param name="hostMachineName">Machine</param>
        /// <param name="resourceId">Machine</param>
        /// <param name="name">Machine</param>
        /// <param name="diskSizeGb">Machine</param>
        /// <param name="available">Machine</param>
        public MachineInfo(string hostMachineName = default(string), string resourceId = default(string), string name = default(string), int? diskSizeGb = default(int?), bool? available = default(bool?))
        {
            // Every argument is optional, so any of these may stay null when the service leaves a
            // field out.
            HostMachineName = hostMachineName;
            ResourceId = resourceId;
            Name = name;
            DiskSizeGb = diskSizeGb;
            Available = available;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting
        /// defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// Property names are PascalCase to match the service's JSON, so renaming the C# member is
        /// fine but changing PropertyName breaks the mapping.
        /// </summary>
        [JsonProperty(PropertyName = "HostMachineName")]
        public string HostMachineName { get; set; }

        [JsonProperty(PropertyName = "ResourceId")]
        public string ResourceId { get; set; }

        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }

        /// <summary>
        /// Nullable so that a missing disk size reads as null rather than as zero.
        /// </summary>
        [JsonProperty(PropertyName = "DiskSizeGb")]
        public int? DiskSizeGb { get; set; }

        /// <summary>
        /// Nullable, so null means the service sent no availability value, which is not the same as
        /// false.
        /// </summary>
        [JsonProperty(PropertyName = "Available")]
        public bool? Available { get; set; }

    }
}
