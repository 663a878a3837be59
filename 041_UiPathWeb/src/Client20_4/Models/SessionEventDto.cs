/*
 * Describes an event that carries a list of webhook sessions, plus the tenant, organization unit
 * and user it belongs to. Type, EventId and Timestamp are the required parts: the full constructor
 * takes them without defaults, and Validate enforces the two strings. Its JSON names are
 * PascalCase, matching the property names.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Microsoft.Rest;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.Web.Client20_4.Models
{
    public class SessionEventDto
    {
        /// <summary>
        /// Initializes a new instance of the SessionEventDto class.
        /// </summary>
        public SessionEventDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the SessionEventDto class.
        /// </summary>
        public SessionEventDto(string type, string eventId, System.DateTime timestamp, IList<WebhookSessionDto> sessions = default(IList<WebhookSessionDto>), int? tenantId = default(int?), long? organizationUnitId = default(long?), long? userId = default(long?))
        {
            Type = type;
            EventId = eventId;
            // Timestamp is a non-nullable DateTime. An instance built with the parameterless
            // constructor therefore holds DateTime.MinValue until it is set, and Validate does not
            // check it.
            Timestamp = timestamp;
            Sessions = sessions;
            TenantId = tenantId;
            OrganizationUnitId = organizationUnitId;
            UserId = userId;
        }

        [JsonProperty(PropertyName = "Type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "EventId")]
        public string EventId { get; set; }

        [JsonProperty(PropertyName = "Timestamp")]
        public System.DateTime Timestamp { get; set; }

        /// <summary>
        /// Sessions has a private setter, so outside code sets it only through the constructor.
        /// Validate does not look at the list's items.
        /// </summary>
        [JsonProperty(PropertyName = "Sessions")]
        public IList<WebhookSessionDto> Sessions { get; private set; }

        [JsonProperty(PropertyName = "TenantId")]
        public int? TenantId { get; set; }

        [JsonProperty(PropertyName = "OrganizationUnitId")]
        public long? OrganizationUnitId { get; set; }

        [JsonProperty(PropertyName = "UserId")]
        public long? UserId { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="Rest.ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // Type is checked first, so an event missing both Type and EventId reports Type.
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
                // EventId may hold at most 50 characters. A 51-character id throws MaxLength with
                // the bound 50, while an empty string passes.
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
