namespace UiPath.Hypervisor.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// Unlike Machine, this model uses lower camel case JSON names.
    /// </summary>
    public class MachineFeature
    {
        /// <summary>
        /// Initializes a new instance of the MachineFeature class.
        /// </summary>
        public MachineFeature()
        {
        }

        /// <summary>
        /// Initializes a new instance of the MachineFeature class.
        /// </summary>
        public MachineFeature(FeatureType featureType, MachineFeatureDisplayState? state = default(MachineFeatureDisplayState?), string sourceIp = default(string))
        {
            FeatureType = featureType;
            // The feature type is required and non-nullable, but state and source IP may be
            // missing.
            State = state;
            SourceIp = sourceIp;
        }

        [JsonProperty(PropertyName = "featureType")]
        public FeatureType FeatureType { get; set; }

        [JsonProperty(PropertyName = "state")]
        public MachineFeatureDisplayState? State { get; set; }

        [JsonProperty(PropertyName = "sourceIp")]
        public string SourceIp { get; set; }
    }
}
