/*
 * Holds one execution media record (storage location, name, job id, release name and id) mapped to
 * JSON by Newtonsoft.Json. Validate checks the two string fields against a 255-character limit and
 * throws ValidationException when one is too long.
 */
namespace UiPath.Web.Client20_4.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    
    public class ExecutionMediaDto
    {
        /// <summary>
        /// Initializes a new instance of the ExecutionMediaDto class.
        /// </summary>
        public ExecutionMediaDto() { }
    
        /// <summary>
        /// Initializes a new instance of the ExecutionMediaDto class.
        /// </summary>
        public ExecutionMediaDto(string storageLocation = default(string), string name = default(string), long? jobId = default(long?), string releaseName = default(string), long? id = default(long?))
        {
            // Every argument defaults to null, so fields left out stay unset and the ids stay null
            // rather than zero.
            StorageLocation = storageLocation;
            Name = name;
            JobId = jobId;
            ReleaseName = releaseName;
            Id = id;
        }
    
        /// <summary>
        /// Each JSON property name equals its C# name, so the payload uses these exact keys.
        /// </summary>
        [JsonProperty(PropertyName = "StorageLocation")]
        public string StorageLocation { get; set; }
        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "JobId")]
        public long? JobId { get; set; }
        [JsonProperty(PropertyName = "ReleaseName")]
        public string ReleaseName { get; set; }
        [JsonProperty(PropertyName = "Id")]
        public long? Id { get; set; }
        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // A null string passes. A 256-character location throws MaxLength with limit 255,
            // while 255 characters pass.
            if (StorageLocation != null)
            {
                if (StorageLocation.Length > 255)
                {
                    throw new ValidationException(ValidationRules.MaxLength, "StorageLocation", 255);
                }
                if (StorageLocation.Length < 0)
                {
                    throw new ValidationException(ValidationRules.MinLength, "StorageLocation", 0);
                }
            }
            // Name is checked after StorageLocation, so if both are too long, the StorageLocation
            // error is thrown.
            if (Name != null)
            {
                if (Name.Length > 255)
                {
                    throw new ValidationException(ValidationRules.MaxLength, "Name", 255);
                }
                if (Name.Length < 0)
                {
                    throw new ValidationException(ValidationRules.MinLength, "Name", 0);
                }
            }
        }
    }
}
