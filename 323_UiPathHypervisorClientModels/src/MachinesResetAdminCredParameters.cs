namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    public partial class MachinesResetAdminCredParameters
    {
        /// <summary>
        /// Initializes a new instance of the MachinesResetAdminCredParameters
        /// class.
        /// </summary>
        public MachinesResetAdminCredParameters()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the MachinesResetAdminCredParameters
        /// class.
        /// </summary>
        /// <param name="request">MachinesResetAdminCredParameters</param>
        public MachinesResetAdminCredParameters(MachineResetAdminCredRequest request = default(MachineResetAdminCredRequest))
        {
            // Wraps the reset request; a null request is allowed.
            Request = request;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting
        /// defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// Lowercase JSON name "request", unlike the PascalCase names of the models inside it.
        /// </summary>
        [JsonProperty(PropertyName = "request")]
        public MachineResetAdminCredRequest Request { get; set; }

    }
}
