using System.Runtime;
using global::Newtonsoft.Json;
using global::Newtonsoft.Json.Converters;


namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Represents the parameters of an autoscaling machines action
    /// </summary>
    public partial class MachinePoolsAutoscaleParameters
    {
        /// <summary>
        /// Initializes a new instance of the MachinePoolsAutoscaleParameters
        /// class.
        /// </summary>
        public MachinePoolsAutoscaleParameters() { }

        /// <summary>
        /// Initializes a new instance of the MachinePoolsAutoscaleParameters
        /// class.
        /// </summary>
        public MachinePoolsAutoscaleParameters(AutoscaleRequest request = default(AutoscaleRequest))
        {
            // Null request is allowed by the constructor and is sent as whatever the serializer
            // settings do with a null property.
            Request = request;
        }

        /// <summary>
        /// Autoscale request
        /// </summary>
        [JsonProperty(PropertyName = "request")]
        public AutoscaleRequest Request { get; set; }
    }
}
