namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    public partial class MachinePoolsHeartbeatParameters
    {
        /// <summary>
        /// Initializes a new instance of the MachinePoolsHeartbeatParameters
        /// class.
        /// </summary>
        public MachinePoolsHeartbeatParameters()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the MachinePoolsHeartbeatParameters
        /// class.
        /// </summary>
        /// <param name="request">MachinePoolsHeartbeatParameters</param>
        public MachinePoolsHeartbeatParameters(HeartbeatRequest request = default(HeartbeatRequest))
        {
            // Wraps a HeartbeatRequest; may be null since the argument is optional.
            Request = request;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting
        /// defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// JSON name is lowercase, so it must not be changed to match the C# casing.
        /// </summary>
        [JsonProperty(PropertyName = "request")]
        public HeartbeatRequest Request { get; set; }

    }
}
