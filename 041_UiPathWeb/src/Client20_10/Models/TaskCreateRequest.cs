/*
 * Builds the JSON body for creating a task: a required title plus an optional type, external tag,
 * priority, free-form data and task catalog name, all under lowercase keys. Validate requires the
 * title and enforces maximum lengths on the three string fields, stopping at the first rule
 * broken.
 */
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    public class TaskCreateRequest
    {
        public TaskCreateRequest()
        {
        }

        /// <summary>
        /// title is the only parameter without a default even though it is assigned third; every
        /// other value may be omitted and stays null.
        /// </summary>
        public TaskCreateRequest(string title, TaskCreateRequestType? type = default(TaskCreateRequestType?), string externalTag = default(string), BaseTaskCreateRequestPriority? priority = default(BaseTaskCreateRequestPriority?), object data = default(object), string taskCatalogName = default(string))
        {
            Type = type;
            ExternalTag = externalTag;
            Title = title;
            Priority = priority;
            Data = data;
            TaskCatalogName = taskCatalogName;
        }

        [JsonProperty(PropertyName = "type")]
        public TaskCreateRequestType? Type { get; set; }

        [JsonProperty(PropertyName = "externalTag")]
        public string ExternalTag { get; set; }

        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        /// <summary>
        /// The priority type here is BaseTaskCreateRequestPriority, not the TaskMetadataDtoPriority
        /// used by the read models.
        /// </summary>
        [JsonProperty(PropertyName = "priority")]
        public BaseTaskCreateRequestPriority? Priority { get; set; }

        [JsonProperty(PropertyName = "data")]
        public object Data { get; set; }

        [JsonProperty(PropertyName = "taskCatalogName")]
        public string TaskCatalogName { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="Microsoft.Rest.ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // Order of checks: null title, external tag over 128, title over 512, catalog name
            // over 50. For example, a 600-character title sent with a 200-character tag reports
            // ExternalTag, because the tag check runs first.
            if (Title == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "Title");
            }
            if (ExternalTag != null)
            {
                if (ExternalTag.Length > 128)
                {
                    throw new ValidationException(ValidationRules.MaxLength, "ExternalTag", 128);
                }
            }
            if (Title != null)
            {
                if (Title.Length > 512)
                {
                    throw new ValidationException(ValidationRules.MaxLength, "Title", 512);
                }
                if (Title.Length < 0)
                {
                    throw new ValidationException(ValidationRules.MinLength, "Title", 0);
                }
            }
            if (TaskCatalogName != null)
            {
                if (TaskCatalogName.Length > 50)
                {
                    throw new ValidationException(ValidationRules.MaxLength, "TaskCatalogName", 50);
                }
            }
        }
    }
}
