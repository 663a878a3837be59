namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    public partial class MachineRobotConnectionRequest
    {
        /// <summary>
        /// Initializes a new instance of the MachineRobotConnectionRequest class.
        /// </summary>
        public MachineRobotConnectionRequest()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the MachineRobotConnectionRequest class.
        /// </summary>
        /// <param name="connected">MachineRobotConnectionRequest</param>
        public MachineRobotConnectionRequest(bool? connected = default(bool?))
        {
            // Null leaves the connection state unspecified rather than false.
            Connected = connected;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting
        /// defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// Nullable bool; callers must set it explicitly to send true or false.
        /// </summary>
        [JsonProperty(PropertyName = "Connected")]
        public bool? Connected { get; set; }

    }
}
