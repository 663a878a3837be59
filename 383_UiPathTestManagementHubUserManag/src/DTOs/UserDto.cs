/*
 * Defines the user view sent as JSON with camelCase keys, plus a legacy variant that writes the
 * same values under snake_case keys. The legacy type overrides the virtual properties only to
 * rename their JSON keys, and its constructor copies values from an existing UserDto.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UserType = UiPath.Platform.Rbac.Enums.IdentityObjectType;

namespace UiPath.TestManagementHub.UserManagement.Abstractions.DTOs
{
    public class UserDto
    {
        [JsonProperty]
        public Guid Id { get; set; }

        [JsonProperty("userName")]
        public virtual string UserName { get; set; }

        [JsonProperty]
        public string Token { get; set; }

        [JsonProperty("isActive")]
        public virtual bool IsActive { get; set; }

        [JsonProperty("isAdmin")]
        public virtual bool IsAdmin { get; set; }

        [JsonProperty("hasRequestedAccess")]
        public virtual bool HasRequestedAccess { get; set; }

        [JsonProperty("firstName")]
        public virtual string FirstName { get; set; }

        [JsonProperty("lastName")]
        public virtual string LastName { get; set; }

        [JsonProperty("isLicensed")]
        public bool IsLicensed { get; set; }

        [JsonProperty]
        public string Email { get; set; }

        /// <summary>
        /// Kept out of JSON in both directions, so it never appears in serialized output.
        /// </summary>
        [JsonIgnore]
        public Guid? IdentityProviderId { get; set; }

        [JsonProperty("objectType")]
        [JsonConverter(typeof(StringEnumConverter))]
        public UserType? ObjectType { get; set; }
    }

    /// <summary>
    /// Newtonsoft takes the key from the most derived override, so user_name, is_active and the
    /// like replace the camelCase names, while Id, Token, Email, isLicensed and objectType keep the
    /// base names.
    /// </summary>
    public class UserLegacyDto : UserDto
    {
        /// <summary>
        /// Copies every shared field except IsLicensed, IdentityProviderId and ObjectType, which
        /// keep their defaults of false and null.
        /// </summary>
        public UserLegacyDto(UserDto u)
        {
            Id = u.Id;
            UserName = u.UserName;
            Token = u.Token;
            IsActive = u.IsActive;
            IsAdmin = u.IsAdmin;
            HasRequestedAccess = u.HasRequestedAccess;
            FirstName = u.FirstName;
            LastName = u.LastName;
            Email = u.Email;
        }

        [JsonProperty("user_name")]
        public override string UserName { get; set; }

        [JsonProperty("is_active")]
        public override bool IsActive { get; set; }

        [JsonProperty("is_admin")]
        public override bool IsAdmin { get; set; }

        [JsonProperty("has_requested_access")]
        public override bool HasRequestedAccess { get; set; }

        [JsonProperty("first_name")]
        public override string FirstName { get; set; }

        [JsonProperty("last_name")]
        public override string LastName { get; set; }
    }
}
