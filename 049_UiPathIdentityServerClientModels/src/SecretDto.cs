namespace UiPath.IdentityServer.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;

    /// <summary>
    /// 
    /// </summary>
    public partial class SecretDto
    {
        /// <summary>
        /// Initializes a new instance of the SecretDto class.
        /// </summary>
        public SecretDto()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the SecretDto class.
        /// </summary>
        public SecretDto(long? id = default(long?), string description = default(string), string secret = default(string), System.DateTime? creationTime = default(System.DateTime?), System.DateTime? expiryTime = default(System.DateTime?))
        {
            // Id is a nullable long, so ids beyond the int range still deserialize.
            Id = id;
            Description = description;
            // The secret text is kept as a plain string; null when the response leaves it out.
            Secret = secret;
            CreationTime = creationTime;
            // Both timestamps are nullable DateTime; a missing expiry time reads as null.
            ExpiryTime = expiryTime;
            // Invoked after assignment so a partial hook sees all five fields.
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public long? Id { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "secret")]
        public string Secret { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "creationTime")]
        public System.DateTime? CreationTime { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "expiryTime")]
        public System.DateTime? ExpiryTime { get; set; }

    }
}
