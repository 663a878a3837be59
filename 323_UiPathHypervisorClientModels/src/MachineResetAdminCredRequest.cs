namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    public partial class MachineResetAdminCredRequest
    {
        /// <summary>
        /// Initializes a new instance of the MachineResetAdminCredRequest class.
        /// </summary>
        public MachineResetAdminCredRequest()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the MachineResetAdminCredRequest class.
        /// </summary>
        /// <param name="account">MachineResetAdminCredRequest</param>
        public MachineResetAdminCredRequest(MachineAccount account = default(MachineAccount))
        {
            // Takes the account object to reset; null leaves Account unset.
            Account = account;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting
        /// defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// Account is a MachineAccount object, not a string name.
        /// </summary>
        [JsonProperty(PropertyName = "Account")]
        public MachineAccount Account { get; set; }

    }
}
