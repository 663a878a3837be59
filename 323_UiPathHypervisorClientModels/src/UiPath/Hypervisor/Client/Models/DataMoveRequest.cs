/*
 * Holds the body of a tenant migration data move request, which Newtonsoft.Json turns to and from
 * JSON. Callers either set its properties after the parameterless constructor or pass any subset
 * of values by name to the full constructor.
 */
namespace UiPath.Hypervisor.Client.Models
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// The request of a tenant migration data move, for the source or the destination.
    /// </summary>
    public partial class DataMoveRequest
    {
        /// <summary>
        /// Leaves every property null, which lets a deserializer fill the values in afterwards.
        /// </summary>
        public DataMoveRequest() { }

        /// <summary>
        /// Every argument defaults to null and is assigned to its property without checks, so
        /// unnamed values stay null.
        /// </summary>
        public DataMoveRequest(string callBackUrl = default(string), string sourceScaleUnitId = default(string), string destinationScaleUnitId = default(string), string compatibilityChecksum = default(string), string migrationCorrelationId = default(string), IDictionary<string, string> peerProperties = default(IDictionary<string, string>))
        {
            CallBackUrl = callBackUrl;
            SourceScaleUnitId = sourceScaleUnitId;
            DestinationScaleUnitId = destinationScaleUnitId;
            CompatibilityChecksum = compatibilityChecksum;
            MigrationCorrelationId = migrationCorrelationId;
            // The caller's dictionary is kept by reference, so later changes to it show in this
            // request.
            PeerProperties = peerProperties;
        }

        /// <summary>
        /// The attribute fixes the JSON key, so renaming the C# property doesn't change the name on
        /// the wire.
        /// </summary>
        [JsonProperty(PropertyName = "CallBackUrl")]
        public string CallBackUrl { get; set; }

        [JsonProperty(PropertyName = "SourceScaleUnitId")]
        public string SourceScaleUnitId { get; set; }

        [JsonProperty(PropertyName = "DestinationScaleUnitId")]
        public string DestinationScaleUnitId { get; set; }

        [JsonProperty(PropertyName = "CompatibilityChecksum")]
        public string CompatibilityChecksum { get; set; }

        [JsonProperty(PropertyName = "MigrationCorrelationId")]
        public string MigrationCorrelationId { get; set; }

        [JsonProperty(PropertyName = "PeerProperties")]
        public IDictionary<string, string> PeerProperties { get; set; }
    }
}
