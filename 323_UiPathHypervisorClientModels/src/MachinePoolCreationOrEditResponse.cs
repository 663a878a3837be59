namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    public partial class MachinePoolCreationOrEditResponse
    {
        /// <summary>
        /// Initializes a new instance of the MachinePoolCreationOrEditResponse
        /// class.
        /// </summary>
        public MachinePoolCreationOrEditResponse()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the MachinePoolCreationOrEditResponse
        /// class.
        /// </summary>
        /// <param name="machinePoolKey">MachinePoolCreationOrEditResponse</param>
        /// <param name="machineSpecKey">MachinePoolCreationOrEditResponse</param>
        public MachinePoolCreationOrEditResponse(System.Guid machinePoolKey, System.Guid machineSpecKey)
        {
            // Both keys are required, non-nullable Guids; a missing value deserializes as
            // Guid.Empty.
            MachinePoolKey = machinePoolKey;
            MachineSpecKey = machineSpecKey;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting
        /// defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// This key identifies the pool that was created or edited.
        /// </summary>
        [JsonProperty(PropertyName = "MachinePoolKey")]
        public System.Guid MachinePoolKey { get; set; }

        /// <summary>
        /// This key names the machine spec the create or edit produced.
        /// </summary>
        [JsonProperty(PropertyName = "MachineSpecKey")]
        public System.Guid MachineSpecKey { get; set; }

    }
}
