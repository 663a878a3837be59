using Newtonsoft.Json;

namespace UiPath.IdentityServer.Client.Models
{
    /// <summary>
    /// One error from an identity operation as a code and description pair; both may be null.
    /// </summary>
    public class IdentityError
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IdentityError"/> class.
        /// </summary>
        public IdentityError()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IdentityError"/> class.
        /// </summary>
        public IdentityError(string code = default(string), string description = default(string))
        {
            // Stored as given; no code is checked against a known list.
            Code = code;
            Description = description;
        }

        /// <summary>
        /// Gets or sets the error code.
        /// </summary>
        [JsonProperty(PropertyName = "code")]
        public string Code { get; set; }
        /// <summary>
        /// Gets or sets the error description.
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }
    }
}
