namespace UiPath.IdentityServer.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// 
    /// </summary>
    public partial class ReferenceTokenDto
    {
        /// <summary>
        /// Initializes a new instance of the ReferenceTokenDto class.
        /// </summary>
        public ReferenceTokenDto()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the ReferenceTokenDto class.
        /// </summary>
        public ReferenceTokenDto(string referenceToken = default(string), string id = default(string), System.Guid? userId = default(System.Guid?), string description = default(string), System.DateTime? expiration = default(System.DateTime?), IList<string> scopes = default(IList<string>), System.DateTime? lastUsed = default(System.DateTime?))
        {
            // Every argument defaults to null, so a response missing a field deserializes with
            // that property left null.
            ReferenceToken = referenceToken;
            Id = id;
            UserId = userId;
            Description = description;
            Expiration = expiration;
            // The list is kept by reference; no copy is taken and null stays null.
            Scopes = scopes;
            LastUsed = lastUsed;
            // Runs last so any partial CustomInit body can adjust the values assigned above.
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "referenceToken")]
        public string ReferenceToken { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "userId")]
        public System.Guid? UserId { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "expiration")]
        public System.DateTime? Expiration { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "scopes")]
        public IList<string> Scopes { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "lastUsed")]
        public System.DateTime? LastUsed { get; set; }

    }
}
