using Newtonsoft.Json;

namespace UiPath.IdentityServer.Client.Models
{
    /// <summary>
    /// A named message template; Id is a nullable long, so a new template can be sent with no id.
    /// </summary>
    public class MessageTemplateDto
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MessageTemplateDto"/> class.
        /// </summary>
        public MessageTemplateDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageTemplateDto"/> class.
        /// </summary>
        public MessageTemplateDto(long? id = default(long?), string name = default(string), string value = default(string))
        {
            // Value holds the template text as given; it is not parsed or checked here.
            Id = id;
            Name = name;
            Value = value;
        }

        [JsonProperty(PropertyName = "id")]
        public long? Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "value")]
        public string Value { get; set; }

    }
}
