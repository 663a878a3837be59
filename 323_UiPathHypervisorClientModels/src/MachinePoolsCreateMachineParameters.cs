namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    public partial class MachinePoolsCreateMachineParameters
    {
        /// <summary>
        /// Initializes a new instance of the MachinePoolsCreateMachineParameters
        /// class.
        /// </summary>
        public MachinePoolsCreateMachineParameters()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the MachinePoolsCreateMachineParameters
        /// class.
        /// </summary>
        /// <param name="request">MachinePoolsCreateMachineParameters</param>
        public MachinePoolsCreateMachineParameters(MachineCreationRequest request = default(MachineCreationRequest))
        {
            // Wraps the request object under the lowercase JSON name "request".
            Request = request;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting
        /// defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// Lowercase "request", unlike the PascalCase names inside the models themselves.
        /// </summary>
        [JsonProperty(PropertyName = "request")]
        public MachineCreationRequest Request { get; set; }

    }
}
