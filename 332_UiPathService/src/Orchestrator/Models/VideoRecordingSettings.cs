/*
 * Holds video recording settings read with Newtonsoft.Json, where both recording types are
 * serialized as enum names rather than numbers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace UiPath.Service.Orchestrator.Models
{
    public sealed class VideoRecordingSettings
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public RecordingType VideoRecordingType { get; set; }
        
        [JsonConverter(typeof(StringEnumConverter))]
        public RecordingType QueueItemVideoRecordingType { get; set; }

        public int? MaxDurationSeconds { get; set; }
        
        /// <summary>
        /// Computed, not serialized: true when either type is not None, e.g. None plus All gives
        /// true.
        /// </summary>
        [JsonIgnore]
        public bool Enabled => VideoRecordingType != RecordingType.None || QueueItemVideoRecordingType != RecordingType.None;
    }
}
