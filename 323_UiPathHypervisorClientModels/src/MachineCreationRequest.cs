namespace UiPath.Hypervisor.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// Both fields are optional; a null AdminAccount is still sent unless the serializer is set to
    /// skip nulls.
    /// </summary>
    public class MachineCreationRequest
    {
        /// <summary>
        /// Initializes a new instance of the MachineCreationRequest class.
        /// </summary>
        public MachineCreationRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the MachineCreationRequest class.
        /// </summary>
        public MachineCreationRequest(string @alias = default(string), MachineAccount adminAccount = default(MachineAccount))
        {
            Alias = @alias;
            AdminAccount = adminAccount;
        }

        [JsonProperty(PropertyName = "Alias")]
        public string Alias { get; set; }

        [JsonProperty(PropertyName = "AdminAccount")]
        public MachineAccount AdminAccount { get; set; }
    }
}
