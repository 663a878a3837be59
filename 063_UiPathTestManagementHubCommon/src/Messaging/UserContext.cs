/*
 * User session details serialized under camelCase JSON names, including licence, admin and session
 * state flags and a token expiry held as a long, and cloneable property by property.
 */
using Newtonsoft.Json;
using System;

namespace UiPath.TestManagementHub.Common.Messaging
{
    public class UserContext : ICloneable
    {
        [JsonProperty(PropertyName = "userName")]
        public string UserName { get; set; }
        [JsonProperty(PropertyName = "userId")]
        public Guid UserId { get; set; }
        [JsonProperty(PropertyName = "identityProviderId")]
        public Guid IdentityProviderId { get; set; }
        [JsonProperty(PropertyName = "userSessionId")]
        public Guid UserSessionId { get; set; }
        [JsonProperty(PropertyName = "isLicensed")]
        public bool IsLicensed { get; set; }
        [JsonProperty(PropertyName = "sessionState")]
        public string SessionState { get; set; }
        [JsonProperty(PropertyName = "isAdmin")]
        public bool IsAdmin { get; set; }
        [JsonProperty(PropertyName = "tokenExpiry")]
        public long TokenExpiry { get; set; }
        /// <summary>
        /// Copies each property into a new instance; every member is a value type or a string, so
        /// the copy shares no mutable state with the original. A property added later must be
        /// listed here too, or clones will hold its default.
        /// </summary>
        public object Clone() => new UserContext
        {
            UserId = UserId,
            UserName = UserName,
            UserSessionId = UserSessionId,
            IsLicensed = IsLicensed,
            SessionState = SessionState, 
            IdentityProviderId = IdentityProviderId,
            IsAdmin = IsAdmin,
            TokenExpiry = TokenExpiry
        };
    }
}
