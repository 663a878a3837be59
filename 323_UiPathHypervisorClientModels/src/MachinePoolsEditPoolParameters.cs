namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    public partial class MachinePoolsEditPoolParameters
    {
        /// <summary>
        /// Initializes a new instance of the MachinePoolsEditPoolParameters
        /// class.
        /// </summary>
        public MachinePoolsEditPoolParameters()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the MachinePoolsEditPoolParameters
        /// class.
        /// </summary>
        /// <param name="request">MachinePoolsEditPoolParameters</param>
        public MachinePoolsEditPoolParameters(MachinePoolEditRequest request = default(MachinePoolEditRequest))
        {
            // Wraps the edit request; null is allowed by the constructor default.
            Request = request;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting
        /// defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// Lowercase "request" wraps the edit body; the nested fields keep their PascalCase names.
        /// </summary>
        [JsonProperty(PropertyName = "request")]
        public MachinePoolEditRequest Request { get; set; }

    }
}
