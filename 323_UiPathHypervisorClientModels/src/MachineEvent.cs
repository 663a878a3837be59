/*
 * Records one machine event: an optional severity and type, a short and a detailed message, and
 * the time of insertion, any of which may be null.
 */
namespace UiPath.Hypervisor.Client.Models
{
    using Newtonsoft.Json;

    public class MachineEvent
    {
        /// <summary>
        /// Initializes a new instance of the MachineEvent class.
        /// </summary>
        public MachineEvent()
        {
        }

        /// <summary>
        /// Initializes a new instance of the MachineEvent class.
        /// </summary>
        public MachineEvent(MachineEventSeverity? eventSeverity = default(MachineEventSeverity?), MachineEventType? eventType = default(MachineEventType?), string message = default(string), string detailedMessage = default(string), System.DateTime? insertedDateTime = default(System.DateTime?))
        {
            // Every constructor argument is optional and defaults to null, so calling this
            // constructor with no arguments gives the same state as the parameterless one.
            EventSeverity = eventSeverity;
            EventType = eventType;
            Message = message;
            DetailedMessage = detailedMessage;
            InsertedDateTime = insertedDateTime;
        }

        /// <summary>
        /// Severity and type are nullable, so a missing value stays null instead of taking the
        /// enum's zero value, which for MachineEventSeverity is Success.
        /// </summary>
        [JsonProperty(PropertyName = "EventSeverity")]
        public MachineEventSeverity? EventSeverity { get; set; }

        [JsonProperty(PropertyName = "EventType")]
        public MachineEventType? EventType { get; set; }

        [JsonProperty(PropertyName = "Message")]
        public string Message { get; set; }

        [JsonProperty(PropertyName = "DetailedMessage")]
        public string DetailedMessage { get; set; }

        /// <summary>
        /// Unlike the required timestamps of CloudServiceSubscription, this time is nullable, so an
        /// event without a time keeps null rather than DateTime.MinValue.
        /// </summary>
        [JsonProperty(PropertyName = "InsertedDateTime")]
        public System.DateTime? InsertedDateTime { get; set; }
    }
}
