using System.Runtime;
using global::Newtonsoft.Json;
using global::Newtonsoft.Json.Converters;


namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Represents the desired state of a machine's session
    /// </summary>
    public partial class MachineSession
    {
        /// <summary>
        /// Initializes a new instance of the MachineSession class.
        /// </summary>
        public MachineSession() { }

        /// <summary>
        /// Initializes a new instance of the MachineSession class.
        /// </summary>
        public MachineSession(string hostMachineName, bool unresponsive, bool busy, bool probated)
        {
            // All four values are required by this constructor, while the parameterless one leaves
            // the flags false and the name null.
            HostMachineName = hostMachineName;
            Unresponsive = unresponsive;
            Busy = busy;
            Probated = probated;
        }

        [JsonProperty(PropertyName = "HostMachineName")]
        public string HostMachineName { get; set; }

        /// <summary>
        /// The flags are plain bools, so an omitted flag deserialises as false rather than unknown.
        /// </summary>
        [JsonProperty(PropertyName = "Unresponsive")]
        public bool Unresponsive { get; set; }

        [JsonProperty(PropertyName = "Busy")]
        public bool Busy { get; set; }

        [JsonProperty(PropertyName = "Probated")]
        public bool Probated { get; set; }
    }
}
