/*
 * Holds a user's session tokens and their expiry; UserId and RefreshToken are never serialized.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.UserManagement.Abstractions.DTOs
{
    public class UserSessionDto
    {
        [JsonIgnore]
        public Guid UserId { get; set; }

        /// <summary>
        /// Ignore drops null strings from the output, so a session without an ID token has no
        /// IdToken key at all.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string IdToken { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string AccessToken { get; set; }

        [JsonIgnore]
        public string RefreshToken { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string SessionId { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string SessionState { get; set; }

        /// <summary>
        /// A TokenExpiry of 0 is likewise left out.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long TokenExpiry { get; set; }
    }
}
