namespace UiPath.Web.Client20_10.Models {
    using Microsoft.Rest;
    using Newtonsoft.Json;
    
    /// <summary>
    /// Represents a base template for a message that can contain placeholders for
    /// message arguments. Stores translations of this base template for multiple
    /// languages.
    /// </summary>
    public class MessageTemplateDto    {
        /// <summary>
        /// Initializes a new instance of the MessageTemplateDto class.
        /// </summary>
        public MessageTemplateDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the MessageTemplateDto class.
        /// </summary>
        /// <param name="name">Template for the message that will be displayed to the
        /// user (in English if translations are used).</param>
        public MessageTemplateDto(string name, string value = default(string), string id = default(string))
        {
            // The constructor accepts a null name; the required-name rule is enforced only when
            // Validate runs.
            Name = name;
            Value = value;
            Id = id;
        }
    
        /// <summary>
        /// Gets or sets template for the message that will be displayed to the user
        /// (in English if translations are used).
        /// </summary>
        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }
    
        /// <summary>
        /// Gets or sets the Value value.
        /// </summary>
        [JsonProperty(PropertyName = "Value")]
        public string Value { get; set; }
    
        /// <summary>
        /// Gets or sets the Id value.
        /// </summary>
        [JsonProperty(PropertyName = "Id")]
        public string Id { get; set; }
    
        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="Microsoft.Rest.ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // Name is the one required field; Value and Id may be null.
            if (Name == null)
            {
                // The exception names the field "Name", which matches its JSON name.
                throw new Microsoft.Rest.ValidationException(Microsoft.Rest.ValidationRules.CannotBeNull, "Name");
            }
            // After the null check above this test always holds; it only guards the length rule.
            if (Name != null)
            {
                // The limit here is 256, one more than MediaFileDto's 255; 256 characters passes
                // and 257 fails.
                if (Name.Length > 256)
                {
                    throw new Microsoft.Rest.ValidationException(Microsoft.Rest.ValidationRules.MaxLength, "Name", 256);
                }
            }
        }
    }
}
