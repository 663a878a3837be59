namespace UiPath.IdentityServer.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;

    public partial class ClientClaim
    {
        /// <summary>
        /// Initializes a new instance of the ClientClaim class.
        /// </summary>
        public ClientClaim()
        {
            // Defaults added in another part of the partial class apply after construction.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the ClientClaim class.
        /// </summary>
        public ClientClaim(string type = default(string), string value = default(string), string valueType = default(string))
        {
            // All three parts are optional strings. Nothing checks that Value matches ValueType.
            Type = type;
            Value = value;
            ValueType = valueType;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// The JSON key "type" fixes the wire field. Changing PropertyName changes what the service
        /// receives.
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "value")]
        public string Value { get; set; }

        /// <summary>
        /// Free text. No format is enforced by this model.
        /// </summary>
        [JsonProperty(PropertyName = "valueType")]
        public string ValueType { get; set; }

    }
}
