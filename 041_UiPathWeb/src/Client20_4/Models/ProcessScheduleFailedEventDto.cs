/*
 * Models an event reporting a failed process schedule, with Newtonsoft mapping each property to a
 * PascalCase key and Validate checking the required fields. The constructor takes type, eventId
 * and timestamp first, without defaults. ProcessSchedule and Reason have private setters, so
 * outside the class they change only through the constructor or through JSON deserialization.
 * Newtonsoft can do that because it writes to non-public setters that carry JsonProperty.
 */
namespace UiPath.Web.Client20_4.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;

    public class ProcessScheduleFailedEventDto
    {
        public ProcessScheduleFailedEventDto()
        {
        }

        /// <summary>
        /// type and eventId may be passed as null here; only Validate rejects them.
        /// </summary>
        public ProcessScheduleFailedEventDto(string type, string eventId, System.DateTime timestamp, WebhookProcessScheduleDto processSchedule = default(WebhookProcessScheduleDto), string reason = default(string), int? tenantId = default(int?), long? organizationUnitId = default(long?), long? userId = default(long?))
        {
            Type = type;
            EventId = eventId;
            Timestamp = timestamp;
            ProcessSchedule = processSchedule;
            Reason = reason;
            TenantId = tenantId;
            OrganizationUnitId = organizationUnitId;
            UserId = userId;
        }

        [JsonProperty(PropertyName = "Type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "EventId")]
        public string EventId { get; set; }

        /// <summary>
        /// Not nullable, so the property always holds a value; the parameterless constructor leaves
        /// it at default(DateTime).
        /// </summary>
        [JsonProperty(PropertyName = "Timestamp")]
        public System.DateTime Timestamp { get; set; }

        [JsonProperty(PropertyName = "ProcessSchedule")]
        public WebhookProcessScheduleDto ProcessSchedule { get; private set; }

        [JsonProperty(PropertyName = "Reason")]
        public string Reason { get; private set; }

        [JsonProperty(PropertyName = "TenantId")]
        public int? TenantId { get; set; }

        [JsonProperty(PropertyName = "OrganizationUnitId")]
        public long? OrganizationUnitId { get; set; }

        [JsonProperty(PropertyName = "UserId")]
        public long? UserId { get; set; }

        /// <summary>
        /// Type is checked before EventId, so an event missing both reports Type. An EventId of 50
        /// characters passes and one of 51 throws MaxLength. Timestamp, TenantId and the remaining
        /// fields are not checked.
        /// </summary>
        public virtual void Validate()
        {
            if (this.Type == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "Type");
            }
            if (this.EventId == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "EventId");
            }
            if (this.EventId != null)
            {
                if (this.EventId.Length > 50)
                {
                    throw new ValidationException(ValidationRules.MaxLength, "EventId", 50);
                }
                if (this.EventId.Length < 0)
                {
                    throw new ValidationException(ValidationRules.MinLength, "EventId", 0);
                }
            }
        }
    }
}
