/*
 * Builds the JSON body for creating a form task: a required title, a form layout and a data
 * payload of any shape, an optional priority and an optional catalog name. The priority type is
 * aliased from the Client19_10 models, so this request shares that enum with them. Validate
 * enforces the title rules and throws a ValidationException when they fail.
 */
namespace UiPath.Web.Client20_4.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using FormTaskCreateRequestPriority = UiPath.Web.Client19_10.Models.FormTaskCreateRequestPriority;

    public class FormTaskCreateRequest
    {
        /// <summary>
        /// Initializes a new instance of the FormTaskCreateRequest class.
        /// </summary>
        public FormTaskCreateRequest() { }

        /// <summary>
        /// Initializes a new instance of the FormTaskCreateRequest class.
        /// </summary>
        public FormTaskCreateRequest(string title, object formLayout = default(object), FormTaskCreateRequestPriority? priority = default(FormTaskCreateRequestPriority?), object data = default(object), string taskCatalogName = default(string))
        {
            // Title is the only required constructor argument, but the parameterless constructor
            // leaves it null, so Validate is what enforces that a title is present.
            FormLayout = formLayout;
            Title = title;
            Priority = priority;
            Data = data;
            TaskCatalogName = taskCatalogName;
        }
        /// <summary>
        /// FormLayout and Data are typed as object, so any JSON value passes through without
        /// checks.
        /// </summary>
        [JsonProperty(PropertyName = "formLayout")]
        public object FormLayout { get; set; }

        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "priority")]
        public FormTaskCreateRequestPriority? Priority { get; set; }

        [JsonProperty(PropertyName = "data")]
        public object Data { get; set; }

        [JsonProperty(PropertyName = "taskCatalogName")]
        public string TaskCatalogName { get; set; }
        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            if (Title == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "Title");
            }
            if (Title != null)
            {
                // A title may be up to 512 characters: a 512-character title passes, while one of
                // 513 throws MaxLength.
                if (Title.Length > 512)
                {
                    throw new ValidationException(ValidationRules.MaxLength, "Title", 512);
                }
                if (Title.Length < 0)
                {
                    throw new ValidationException(ValidationRules.MinLength, "Title", 0);
                }
            }
        }
    }
}
