/*
 * Carries a task-saved webhook event: the event type, an event id, a timestamp, the saved tasks as
 * WebhookTaskSavedDto items, and optional tenant, organization unit and user ids, each mapped to a
 * JSON property of the same name by Newtonsoft.Json. Validate checks only the two string fields
 * and throws a Microsoft.Rest ValidationException on the first rule broken. It never looks inside
 * Tasks or the id fields.
 */
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections;
    using System.Collections.Generic;
    using System;

        public partial class TaskSavedEventDto
        {
            /// <summary>
            /// Initializes a new instance of the TaskSavedEventDto class.
            /// </summary>
            public TaskSavedEventDto()
            {
            }

            /// <summary>
            /// Initializes a new instance of the TaskSavedEventDto class.
            /// </summary>
            public TaskSavedEventDto(string type, string eventId, System.DateTime timestamp, IList<WebhookTaskSavedDto> tasks = null, int? tenantId = default(int?), long? organizationUnitId = default(long?), long? userId = default(long?))
            {
                // Type, EventId and Timestamp are required positional arguments, while the list
                // and the three ids default to null. This constructor and the serializer are the
                // only ways to fill Tasks, because its setter is private.
                Type = type;
                EventId = eventId;
                Timestamp = timestamp;
                Tasks = tasks;
                TenantId = tenantId;
                OrganizationUnitId = organizationUnitId;
                UserId = userId;
            }

            [JsonProperty(PropertyName = "Type")]
            public string Type { get; set; }

            [JsonProperty(PropertyName = "EventId")]
            public string EventId { get; set; }

            /// <summary>
            /// Timestamp is a non-nullable DateTime, so an instance built with the parameterless
            /// constructor holds default(DateTime) until it is set, and Validate does not check it.
            /// </summary>
            [JsonProperty(PropertyName = "Timestamp")]
            public System.DateTime Timestamp { get; set; }

            /// <summary>
            /// The setter is private, so callers cannot replace the list after construction.
            /// Newtonsoft.Json can still assign it during deserialization because the property
            /// carries JsonProperty.
            /// </summary>
            [JsonProperty(PropertyName = "Tasks")]
            public IList<WebhookTaskSavedDto> Tasks { get; private set; }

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
                // The checks run in order and stop at the first failure. If Type and EventId are
                // both null, the exception names Type.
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
                    // For example, a 51-character EventId throws a MaxLength exception that
                    // reports 50 as the limit, while a 50-character id passes.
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
