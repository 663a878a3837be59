/*
 * Describes a ping event with a required Type, EventId and Timestamp, plus an optional TenantId,
 * OrganizationUnitId and UserId. The full constructor demands the three required values, but
 * neither constructor checks them. Validate must be called to enforce that Type and EventId are
 * non-null and that EventId has at most 50 characters.
 */
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;

    public partial class PingEventDto
    {
        /// <summary>
        /// Initializes a new instance of the PingEventDto class.
        /// </summary>
        public PingEventDto()
        {
          CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the PingEventDto class.
        /// </summary>
        public PingEventDto(string type, string eventId, DateTime timestamp, int? tenantId = default(int?), long? organizationUnitId = default(long?), long? userId = default(long?))
        {
            Type = type;
            EventId = eventId;
            // Timestamp is a non-nullable DateTime, so an object built with the parameterless
            // constructor holds DateTime.MinValue until it is set.
            Timestamp = timestamp;
            TenantId = tenantId;
            OrganizationUnitId = organizationUnitId;
            UserId = userId;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        [JsonProperty(PropertyName = "Type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "EventId")]
        public string EventId { get; set; }

        [JsonProperty(PropertyName = "Timestamp")]
        public DateTime Timestamp { get; set; }

        [JsonProperty(PropertyName = "TenantId")]
        public int? TenantId { get; set; }

        [JsonProperty(PropertyName = "OrganizationUnitId")]
        public long? OrganizationUnitId { get; set; }

        [JsonProperty(PropertyName = "UserId")]
        public long? UserId { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // The checks run in order and stop at the first failure, so a null Type is reported
            // even when EventId is also null.
            if (Type == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "Type");
            }
            if (EventId == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "EventId");
            }
            if (EventId != null)
            {
                // A 50-character id passes, while a 51-character one throws a MaxLength error
                // carrying the limit 50.
                if (EventId.Length > 50)
                {
                    throw new ValidationException(ValidationRules.MaxLength, "EventId", 50);
                }
                if (EventId.Length < 0)
                {
                    throw new ValidationException(ValidationRules.MinLength, "EventId", 0);
                }
            }
        }
    }
}
