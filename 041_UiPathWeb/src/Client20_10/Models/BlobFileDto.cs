namespace UiPath.Web.Client20_10.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Represents a blob file.
    /// </summary>
    public class BlobFileDto
    {
        /// <summary>
        /// Initializes a new instance of the BlobFileDto class.
        /// </summary>
        public BlobFileDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the BlobFileDto class.
        /// </summary>
        /// <param name="fullPath">The full path of the blob file.</param>
        /// <param name="contentType">The content type of the blob file, if
        /// present.</param>
        /// <param name="size">The size of the blob file.</param>
        /// <param name="isDirectory">Whether this blob file points to a
        /// directory.</param>
        /// <param name="id">Used for compatibility.</param>
        public BlobFileDto(string fullPath = default(string), string contentType = default(string), long? size = default(long?), bool? isDirectory = default(bool?), string id = default(string))
        {
            // Every argument defaults to null, so a partly built instance carries nulls rather
            // than zero or false.
            FullPath = fullPath;
            ContentType = contentType;
            // A missing size stays null rather than 0, so null must not be read as an empty file.
            Size = size;
            // IsDirectory has three states; null means the flag was absent, not that the entry is
            // a file.
            IsDirectory = isDirectory;
            // Id is a string here, unlike the long ids on the audit log types.
            Id = id;
        }

        /// <summary>
        /// Gets or sets the full path of the blob file.
        /// </summary>
        [JsonProperty(PropertyName = "FullPath")]
        public string FullPath { get; set; }

        /// <summary>
        /// Gets or sets the content type of the blob file, if present.
        /// </summary>
        [JsonProperty(PropertyName = "ContentType")]
        public string ContentType { get; set; }

        /// <summary>
        /// Gets or sets the size of the blob file.
        /// </summary>
        [JsonProperty(PropertyName = "Size")]
        public long? Size { get; set; }

        /// <summary>
        /// Gets or sets whether this blob file points to a directory.
        /// </summary>
        [JsonProperty(PropertyName = "IsDirectory")]
        public bool? IsDirectory { get; set; }

        /// <summary>
        /// Gets or sets used for compatibility.
        /// </summary>
        [JsonProperty(PropertyName = "Id")]
        public string Id { get; set; }

    }
}
