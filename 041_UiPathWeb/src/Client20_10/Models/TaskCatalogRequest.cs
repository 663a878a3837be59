/*
 * Builds the JSON body for creating or updating a task catalog from a name and an optional
 * description, and Validate enforces the length limits before the object is sent.
 */
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    public class TaskCatalogRequest
    {
        public TaskCatalogRequest()
        {
        }

        /// <summary>
        /// Name is the only constructor argument without a default; after the parameterless
        /// constructor Name is null, so Validate throws until it is set.
        /// </summary>
        public TaskCatalogRequest(string name, string description = default(string))
        {
            Name = name;
            Description = description;
        }

        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "Description")]
        public string Description { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="Microsoft.Rest.ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // Checks run in order and stop at the first failure: a null name throws CannotBeNull,
            // a 51-character name throws MaxLength 50, and a 513-character description throws
            // MaxLength 512.
            if (Name == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "Name");
            }
            if (Name != null)
            {
                if (Name.Length > 50)
                {
                    throw new ValidationException(ValidationRules.MaxLength, "Name", 50);
                }
            }
            if (Description != null)
            {
                if (Description.Length > 512)
                {
                    throw new ValidationException(ValidationRules.MaxLength, "Description", 512);
                }
            }
        }
    }
}
