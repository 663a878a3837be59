/*
 * Represents a task-created webhook event in JSON, carrying the event type, id and timestamp, the
 * new tasks typed by a model from the Client20_4 namespace, and the tenant, organization unit and
 * user ids. Validate enforces only that Type and EventId are present and that EventId fits in 50
 * characters; the timestamp, the task list and the ids go unchecked.
 */
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections;
    using System.Collections.Generic;
    using WebhookTaskCreatedDto = UiPath.Web.Client20_4.Models.WebhookTaskCreatedDto;

    public class TaskCreatedEventDto
    {
        public TaskCreatedEventDto()
        {
        }

        /// <summary>
        /// The first three arguments are required by the signature; the list and ids default to
        /// null when omitted.
        /// </summary>
        public TaskCreatedEventDto(string type, string eventId, System.DateTime timestamp, System.Collections.Generic.IList<WebhookTaskCreatedDto> tasks = default(System.Collections.Generic.IList<WebhookTaskCreatedDto>), System.Nullable<int> tenantId = default(System.Nullable<int>), System.Nullable<long> organizationUnitId = default(System.Nullable<long>), System.Nullable<long> userId = default(System.Nullable<long>))
        {
            Type = type;
            EventId = eventId;
            Timestamp = timestamp;
            this.Tasks = tasks;
            TenantId = tenantId;
            OrganizationUnitId = organizationUnitId;
            UserId = userId;
        }

        [JsonProperty(PropertyName = "Type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "EventId")]
        public string EventId { get; set; }

        /// <summary>
        /// Being a non-nullable DateTime, it reads DateTime.MinValue when never assigned, not null.
        /// </summary>
        [JsonProperty(PropertyName = "Timestamp")]
        public System.DateTime Timestamp { get; set; }

        /// <summary>
        /// The private setter leaves the full constructor as the only way for outside code to fill
        /// this list; after the parameterless constructor it is null, and none of its items is
        /// validated here.
        /// </summary>
        [JsonProperty(PropertyName = "Tasks")]
        public System.Collections.Generic.IList<WebhookTaskCreatedDto> Tasks { get; private set; }

        [JsonProperty(PropertyName = "TenantId")]
        public System.Nullable<int> TenantId { get; set; }

        [JsonProperty(PropertyName = "OrganizationUnitId")]
        public System.Nullable<long> OrganizationUnitId { get; set; }

        [JsonProperty(PropertyName = "UserId")]
        public System.Nullable<long> UserId { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="Microsoft.Rest.ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // The first failure wins: with both Type and EventId missing only Type is reported,
            // and a 51-character EventId throws MaxLength 50.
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
