using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime;
using global::Newtonsoft.Json;
using global::Newtonsoft.Json.Converters;


namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Reperesnets a machine creation request
    /// </summary>
    public partial class MachinesCreationRequest
    {
        /// <summary>
        /// Initializes a new instance of the MachinesCreationRequest class.
        /// </summary>
        public MachinesCreationRequest() { }

        /// <summary>
        /// Initializes a new instance of the MachinesCreationRequest class.
        /// </summary>
        public MachinesCreationRequest(System.Collections.Generic.IList<string> aliases = default(System.Collections.Generic.IList<string>), UiPath.Hypervisor.Client.Models.MachineAccount adminAccount = default(UiPath.Hypervisor.Client.Models.MachineAccount))
        {
            // Each alias becomes one machine, so a list of three aliases asks for three machines
            // and an empty list asks for none.
            Aliases = aliases;
            // Admin account details travel inside this request, so the same care applies to it as
            // to any credential.
            AdminAccount = adminAccount;
        }

        /// <summary>
        /// Array of machine aliases. The count will determine the number of
        /// machines
        /// </summary>
        [JsonProperty(PropertyName = "Aliases")]
        public System.Collections.Generic.IList<string> Aliases { get; set; }

        /// <summary>
        /// Account details for the admin account to be installed on the target
        /// machines
        /// </summary>
        [JsonProperty(PropertyName = "AdminAccount")]
        public MachineAccount AdminAccount { get; set; }
    }
}
