namespace UiPath.Hypervisor.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// Both credential fields are plain strings and the password is serialized as given.
    /// </summary>
    public class MachineAccount
    {
        /// <summary>
        /// Initializes a new instance of the MachineAccount class.
        /// </summary>
        public MachineAccount()
        {
        }

        /// <summary>
        /// Initializes a new instance of the MachineAccount class.
        /// </summary>
        public MachineAccount(string username = default(string), string password = default(string))
        {
            Username = username;
            Password = password;
        }

        [JsonProperty(PropertyName = "Username")]
        public string Username { get; set; }

        [JsonProperty(PropertyName = "Password")]
        public string Password { get; set; }
    }
}
