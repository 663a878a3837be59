namespace UiPath.Web.Client20_10.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// Represents the blob properties that can be uploaded, downloaded, deleted or moved.
    /// </summary>
    public class BlobFileAccessDto
    {
        /// <summary>
        /// Initializes a new instance of the BlobFileAccessDto class.
        /// </summary>
        public BlobFileAccessDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the BlobFileAccessDto class.
        /// </summary>
        /// <param name="uri">An URI required to perform the intended
        /// operation.</param>
        /// <param name="verb">The verb (GET, POST, PUT, DELETE) that needs to
        /// be used when performing the operation.</param>
        /// <param name="headers">Additional headers to be used when
        /// performing the operation.</param>
        public BlobFileAccessDto(string uri = default(string), string verb = default(string), ResponseDictionaryDto headers = default(ResponseDictionaryDto))
        {
            // All three are stored as given. Nothing checks that Uri is well formed or that Verb
            // is one of the listed verbs.
            Uri = uri;
            Verb = verb;
            // Headers stays null when the response omits it, so callers must check before reading.
            Headers = headers;
        }

        /// <summary>
        /// Gets or sets an URI required to perform the intended operation.
        /// </summary>
        [JsonProperty(PropertyName = "Uri")]
        public string Uri { get; set; }

        /// <summary>
        /// Gets or sets the verb (GET, POST, PUT, DELETE) that needs to be
        /// used when performing the operation.
        /// </summary>
        [JsonProperty(PropertyName = "Verb")]
        public string Verb { get; set; }

        /// <summary>
        /// Gets or sets additional headers to be used when performing the
        /// operation.
        /// </summary>
        [JsonProperty(PropertyName = "Headers")]
        public ResponseDictionaryDto Headers { get; set; }

    }
}
