using System.Runtime;
using global::Newtonsoft.Json;
using global::Newtonsoft.Json.Converters;


namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Represents the parameters for a machine creation action
    /// </summary>
    public partial class MachinePoolsCreateMachinesParameters
    {
        /// <summary>
        /// Initializes a new instance of the
        /// MachinePoolsCreateMachinesParameters class.
        /// </summary>
        public MachinePoolsCreateMachinesParameters() { }

        /// <summary>
        /// Initializes a new instance of the
        /// MachinePoolsCreateMachinesParameters class.
        /// </summary>
        public MachinePoolsCreateMachinesParameters(MachinesCreationRequest request = default(MachinesCreationRequest))
        {
            // The request may be left null through the default parameter; nothing here checks it.
            Request = request;
        }

        /// <summary>
        /// The machine creation request
        /// </summary>
        [JsonProperty(PropertyName = "request")]
        public MachinesCreationRequest Request { get; set; }
    }
}
