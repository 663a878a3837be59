using System.Runtime;
using global::Newtonsoft.Json;
using global::Newtonsoft.Json.Converters;


namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Represents the virtual hardware of a machines
    /// </summary>
    public partial class MachineSize
    {
        /// <summary>
        /// Initializes a new instance of the MachineSize class.
        /// </summary>
        public MachineSize() { }

        /// <summary>
        /// Initializes a new instance of the MachineSize class.
        /// </summary>
        public MachineSize(string name = default(string), string cpUs = default(string), string memoryGB = default(string), string machineSkuName = default(string))
        {
            // CPU count and memory are strings, not numbers, so callers must parse them before
            // comparing sizes.
            Name = name;
            CpUs = cpUs;
            MemoryGB = memoryGB;
            MachineSkuName = machineSkuName;
        }

        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }

        /// <summary>
        /// The JSON name "CpUs" keeps this exact casing and must match the service.
        /// </summary>
        [JsonProperty(PropertyName = "CpUs")]
        public string CpUs { get; set; }

        [JsonProperty(PropertyName = "MemoryGB")]
        public string MemoryGB { get; set; }

        [JsonProperty(PropertyName = "MachineSkuName")]
        public string MachineSkuName { get; set; }
    }
}
