namespace UiPath.Web.Client20_10.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// Blob value.
    /// </summary>
    public class Blob
    {
        /// <summary>
        /// Initializes a new instance of the Blob class.
        /// </summary>
        public Blob()
        {
        }

        /// <summary>
        /// Initializes a new instance of the Blob class.
        /// </summary>
        public Blob(object binaryStream = default(object))
        {
            BinaryStream = binaryStream;
        }

        /// <summary>
        /// Typed as object, so what deserialization stores here depends on the incoming JSON value;
        /// no stream type is enforced.
        /// </summary>
        [JsonProperty(PropertyName = "binaryStream")]
        public object BinaryStream { get; set; }

    }
}
