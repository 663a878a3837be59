/*
 * Holds one blob file entry as JSON-mapped properties: its full path, content type, size,
 * directory flag and identifier. Lists of these arrive inside ODataValueIEnumerableBlobFileDto
 * under its value property.
 */
using Newtonsoft.Json;



namespace UiPath.DocumentUnderstanding.Persistence
{

    public class BlobFileDto
    {
        /// <summary>
        /// Initializes a new instance of the BlobFileDto class.
        /// </summary>
        public BlobFileDto() { }

        /// <summary>
        /// Initializes a new instance of the BlobFileDto class.
        /// </summary>
        public BlobFileDto(string fullPath = default(string), string contentType = default(string), long? size = default(long?), bool? isDirectory = default(bool?), string id = default(string))
        {
            // The constructor copies every argument as given, and all of them are optional.
            FullPath = fullPath;
            ContentType = contentType;
            Size = size;
            IsDirectory = isDirectory;
            Id = id;
        }
        
        [JsonProperty(PropertyName = "FullPath")]
        public string FullPath { get; set; }
        
        [JsonProperty(PropertyName = "ContentType")]
        public string ContentType { get; set; }
        
        /// <summary>
        /// Size and IsDirectory are nullable, so they stay null when the JSON leaves them out
        /// instead of turning into zero or false.
        /// </summary>
        [JsonProperty(PropertyName = "Size")]
        public long? Size { get; set; }
        
        [JsonProperty(PropertyName = "IsDirectory")]
        public bool? IsDirectory { get; set; }
        
        [JsonProperty(PropertyName = "Id")]
        public string Id { get; set; }
    }

}
