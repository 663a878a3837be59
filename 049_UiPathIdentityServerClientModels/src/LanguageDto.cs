using Newtonsoft.Json;

namespace UiPath.IdentityServer.Client.Models
{
    /// <summary>
    /// A language as a code and a display name; both may be null.
    /// </summary>
    public class LanguageDto
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LanguageDto"/> class.
        /// </summary>
        public LanguageDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LanguageDto"/> class.
        /// </summary>
        public LanguageDto(string code = default(string), string name = default(string))
        {
            // Stored as given; the code is not checked against any list.
            Code = code;
            Name = name;
        }

        /// <summary>
        /// Gets or sets code.
        /// </summary>
        [JsonProperty(PropertyName = "code")]
        public string Code { get; set; }
        /// <summary>
        /// Gets or sets name.
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
    }
}
