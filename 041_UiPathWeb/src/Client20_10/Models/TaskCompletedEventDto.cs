/*
 * Represents a task-completed webhook event in JSON, with the event type, id and timestamp, the
 * completed tasks typed by a model from the Client20_4 namespace, and tenant, organization unit
 * and user ids. Validate checks only the type and the event id, leaving the timestamp, the task
 * list and the ids unchecked.
 */
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections;
    using System.Collections.Generic;
    using WebhookTaskCompletedDto = UiPath.Web.Client20_4.Models.WebhookTaskCompletedDto;

    public class TaskCompletedEventDto
    {
        public TaskCompletedEventDto()
        {
        }

        /// <summary>
        /// type, eventId and timestamp have no defaults; the task list and the three ids may be
        /// left out and stay null.
        /// </summary>
        public TaskCompletedEventDto(string type, string eventId, System.DateTime timestamp, System.Collections.Generic.IList<WebhookTaskCompletedDto> tasks = default(System.Collections.Generic.IList<WebhookTaskCompletedDto>), System.Nullable<int> tenantId = default(System.Nullable<int>), System.Nullable<long> organizationUnitId = default(System.Nullable<long>), System.Nullable<long> userId = default(System.Nullable<long>))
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
        /// A non-nullable DateTime, so after the parameterless constructor it holds
        /// DateTime.MinValue rather than null.
        /// </summary>
        [JsonProperty(PropertyName = "Timestamp")]
        public System.DateTime Timestamp { get; set; }

        /// <summary>
        /// With a private setter, code outside the class can set the list only through the full
        /// constructor; the parameterless constructor leaves it null, and Validate does not look at
        /// its items.
        /// </summary>
        [JsonProperty(PropertyName = "Tasks")]
        public System.Collections.Generic.IList<WebhookTaskCompletedDto> Tasks { get; private set; }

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
            // Type is checked first, so an object missing both Type and EventId reports Type; an
            // EventId of 51 characters throws MaxLength 50.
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
