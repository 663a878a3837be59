namespace UiPath.Web.Client20_10.Models {
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;
    
    /// <summary>
    /// A media file reference made of a key and a name. Only the name is checked, and only by
    /// Validate.
    /// </summary>
    public class MediaFileDto    {
        /// <summary>
        /// Initializes a new instance of the MediaFileDto class.
        /// </summary>
        public MediaFileDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the MediaFileDto class.
        /// </summary>
        public MediaFileDto(System.Guid? key = default(System.Guid?), string name = default(string))
        {
            Key = key;
            Name = name;
        }
    
        /// <summary>
        /// Gets or sets the Key value.
        /// </summary>
        [JsonProperty(PropertyName = "key")]
        public System.Guid? Key { get; set; }
    
        /// <summary>
        /// Gets or sets the Name value.
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
    
        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="Microsoft.Rest.ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // A null name is allowed and skips both length checks.
            if (Name != null)
            {
                // 255 characters passes and 256 fails; the count is in UTF-16 code units, so some
                // characters count as two.
                if (Name.Length > 255)
                {
                    throw new Microsoft.Rest.ValidationException(Microsoft.Rest.ValidationRules.MaxLength, "Name", 255);
                }
                // A string length is never negative, so this branch cannot throw; an empty name is
                // accepted.
                if (Name.Length < 0)
                {
                    throw new Microsoft.Rest.ValidationException(Microsoft.Rest.ValidationRules.MinLength, "Name", 0);
                }
            }
        }
    }
}
