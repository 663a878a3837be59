namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    public partial class MachineRdpRequest
    {
        /// <summary>
        /// Initializes a new instance of the MachineRdpRequest class.
        /// </summary>
        public MachineRdpRequest()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the MachineRdpRequest class.
        /// </summary>
        /// <param name="enable">MachineRdpRequest</param>
        /// <param name="sourceIp">MachineRdpRequest</param>
        public MachineRdpRequest(bool? enable = default(bool?), string sourceIp = default(string))
        {
            // Both fields are optional; a null Enable means enable was not given, which is not the
            // same as false.
            Enable = enable;
            SourceIp = sourceIp;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting
        /// defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// Nullable so that leaving it unset differs from sending false.
        /// </summary>
        [JsonProperty(PropertyName = "Enable")]
        public bool? Enable { get; set; }

        /// <summary>
        /// Source address kept as a string, in whatever format the caller supplies.
        /// </summary>
        [JsonProperty(PropertyName = "SourceIp")]
        public string SourceIp { get; set; }

    }
}
