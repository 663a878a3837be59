/*
 * Describes one machine as read from the service: a Guid key, an optional alias, host name and IP
 * address, a required display state, and a list of MachineFeature entries, each with a feature
 * type, an optional state and a source IP.
 */
namespace UiPath.Hypervisor.Client.Models
{
    using Newtonsoft.Json;
    using System.Collections;
    using System.Collections.Generic;

    public class Machine
    {
        /// <summary>
        /// Initializes a new instance of the Machine class.
        /// </summary>
        public Machine()
        {
        }

        /// <summary>
        /// Initializes a new instance of the Machine class.
        /// </summary>
        public Machine(System.Guid key, MachineDisplayState state, string @alias = default(string), string hostMachineName = default(string), string ipAddress = default(string), System.Collections.Generic.IList<MachineFeature> features = default(System.Collections.Generic.IList<MachineFeature>))
        {
            // Key and state are the only required constructor arguments; alias, host name, IP
            // address and features default to null. The features list is kept by reference.
            Key = key;
            Alias = @alias;
            HostMachineName = hostMachineName;
            IpAddress = ipAddress;
            State = state;
            Features = features;
        }

        [JsonProperty(PropertyName = "Key")]
        public System.Guid Key { get; set; }

        [JsonProperty(PropertyName = "Alias")]
        public string Alias { get; set; }

        [JsonProperty(PropertyName = "HostMachineName")]
        public string HostMachineName { get; set; }

        [JsonProperty(PropertyName = "IpAddress")]
        public string IpAddress { get; set; }

        /// <summary>
        /// State is non-nullable, so a Machine created by the parameterless constructor reports
        /// Provisioning (value 0) until State is set.
        /// </summary>
        [JsonProperty(PropertyName = "State")]
        public MachineDisplayState State { get; set; }

        [JsonProperty(PropertyName = "Features")]
        public System.Collections.Generic.IList<MachineFeature> Features { get; set; }
    }
}
