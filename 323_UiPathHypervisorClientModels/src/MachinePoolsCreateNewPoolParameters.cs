namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    public partial class MachinePoolsCreateNewPoolParameters
    {
        /// <summary>
        /// Initializes a new instance of the MachinePoolsCreateNewPoolParameters
        /// class.
        /// </summary>
        public MachinePoolsCreateNewPoolParameters()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the MachinePoolsCreateNewPoolParameters
        /// class.
        /// </summary>
        /// <param name="request">MachinePoolsCreateNewPoolParameters</param>
        public MachinePoolsCreateNewPoolParameters(MachinePoolCreationRequest request = default(MachinePoolCreationRequest))
        {
            // Wraps a MachinePoolCreationRequest under the JSON name "request"; null leaves it
            // unset.
            Request = request;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting
        /// defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// Lowercase name; the nested request keeps PascalCase property names.
        /// </summary>
        [JsonProperty(PropertyName = "request")]
        public MachinePoolCreationRequest Request { get; set; }

    }
}
