namespace UiPath.IdentityServer.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;

    /// <summary>
    /// 
    /// </summary>
    public partial class Secret
    {
        /// <summary>
        /// Initializes a new instance of the Secret class.
        /// </summary>
        public Secret()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the Secret class.
        /// </summary>
        public Secret(string description = default(string), string value = default(string), System.DateTime? expiration = default(System.DateTime?), string type = default(string))
        {
            // Expiration is nullable; a null value is serialized as JSON null, not as a missing
            // field, unless settings drop nulls.
            Description = description;
            // Value is held as plain text in this object and its serialized form.
            Value = value;
            Expiration = expiration;
            Type = type;
            // Runs last so a partial hook can adjust the assigned values.
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "value")]
        public string Value { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "expiration")]
        public System.DateTime? Expiration { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

    }
}
