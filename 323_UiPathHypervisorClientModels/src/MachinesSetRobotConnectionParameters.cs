namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    public partial class MachinesSetRobotConnectionParameters
    {
        /// <summary>
        /// Initializes a new instance of the MachinesSetRobotConnectionParameters
        /// class.
        /// </summary>
        public MachinesSetRobotConnectionParameters()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the MachinesSetRobotConnectionParameters
        /// class.
        /// </summary>
        /// <param name="request">MachinesSetRobotConnectionParameters</param>
        public MachinesSetRobotConnectionParameters(MachineRobotConnectionRequest request = default(MachineRobotConnectionRequest))
        {
            Request = request;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting
        /// defaults
        /// </summary>
        partial void CustomInit();

        [JsonProperty(PropertyName = "request")]
        public MachineRobotConnectionRequest Request { get; set; }

    }
}
