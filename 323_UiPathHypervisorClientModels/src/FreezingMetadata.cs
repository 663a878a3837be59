using System.Runtime;
using global::Newtonsoft.Json;
using global::Newtonsoft.Json.Converters;


namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Retpresents freezing metadata for a credential. Freezing means storing
    /// encrypted credentials for a specific time
    /// </summary>
    public partial class FreezingMetadata
    {
        /// <summary>
        /// Initializes a new instance of the FreezingMetadata class.
        /// </summary>
        public FreezingMetadata() { }

        /// <summary>
        /// Initializes a new instance of the FreezingMetadata class.
        /// </summary>
        public FreezingMetadata(bool? frozen = default(bool?), int? daysToFreeze = default(int?))
        {
            // Both values are nullable, so a default-constructed instance sends neither field
            // unless set.
            Frozen = frozen;
            DaysToFreeze = daysToFreeze;
        }

        /// <summary>
        /// The JSON names are capitalised here, unlike the camel-case names used by DomainInfo, and
        /// must match the service exactly.
        /// </summary>
        [JsonProperty(PropertyName = "Frozen")]
        public bool? Frozen { get; set; }

        [JsonProperty(PropertyName = "DaysToFreeze")]
        public int? DaysToFreeze { get; set; }
    }
}
