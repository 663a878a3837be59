namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    public partial class MachinesSetRdpParameters
    {
        /// <summary>
        /// Initializes a new instance of the MachinesSetRdpParameters class.
        /// </summary>
        public MachinesSetRdpParameters()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the MachinesSetRdpParameters class.
        /// </summary>
        /// <param name="request">MachinesSetRdpParameters</param>
        public MachinesSetRdpParameters(MachineRdpRequest request = default(MachineRdpRequest))
        {
            // Wraps the RDP request under "request".
            Request = request;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting
        /// defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// The JSON name must stay lowercase to match the wrapper's JSON format.
        /// </summary>
        [JsonProperty(PropertyName = "request")]
        public MachineRdpRequest Request { get; set; }

    }
}
