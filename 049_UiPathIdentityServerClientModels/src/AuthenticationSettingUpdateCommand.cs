/*
 * Carries the fields for updating an authentication setting: the same fourteen fields as
 * AuthenticationSettingCommand plus ExternalIdenptyProviderId, each mapped to a camelCase JSON
 * key. As in that class, displayName and authenticationScheme are positional constructor
 * parameters, the rest are optional and null by default, and CustomInit runs last in both
 * constructors.
 */
namespace UiPath.IdentityServer.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;

    public partial class AuthenticationSettingUpdateCommand
    {
        /// <summary>
        /// Initializes a new instance of the AuthenticationSettingUpdateCommand class.
        /// </summary>
        public AuthenticationSettingUpdateCommand()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the AuthenticationSettingUpdateCommand class.
        /// </summary>
        public AuthenticationSettingUpdateCommand(string displayName, string authenticationScheme, int? externalIdenptyProviderId = default(int?), string type = default(string), string configuration = default(string), string allowedIdp = default(string), System.Guid? partitionGlobalId = default(System.Guid?), string displayIcon = default(string), string clientId = default(string), string clientSecret = default(string), string authority = default(string), string logoutUrl = default(string), bool? isActive = default(bool?), bool? isExclusive = default(bool?), string settings = default(string))
        {
            // ExternalIdenptyProviderId is an int? that defaults to null, so an update built
            // without it leaves the id unset on the object.
            ExternalIdenptyProviderId = externalIdenptyProviderId;
            Type = type;
            Configuration = configuration;
            AllowedIdp = allowedIdp;
            PartitionGlobalId = partitionGlobalId;
            DisplayName = displayName;
            DisplayIcon = displayIcon;
            AuthenticationScheme = authenticationScheme;
            ClientId = clientId;
            ClientSecret = clientSecret;
            Authority = authority;
            LogoutUrl = logoutUrl;
            IsActive = isActive;
            IsExclusive = isExclusive;
            Settings = settings;
            // Runs after every assignment, so custom code can read or override the values the
            // caller passed.
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// This attribute pins the JSON key, so renaming the C# property keeps the key
        /// externalIdenptyProviderId, while editing this string changes the key that is written and
        /// read.
        /// </summary>
        [JsonProperty(PropertyName = "externalIdenptyProviderId")]
        public int? ExternalIdenptyProviderId { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "configuration")]
        public string Configuration { get; set; }

        [JsonProperty(PropertyName = "allowedIdp")]
        public string AllowedIdp { get; set; }

        [JsonProperty(PropertyName = "partitionGlobalId")]
        public System.Guid? PartitionGlobalId { get; set; }

        [JsonProperty(PropertyName = "displayName")]
        public string DisplayName { get; set; }

        [JsonProperty(PropertyName = "displayIcon")]
        public string DisplayIcon { get; set; }

        /// <summary>
        /// Required only in the constructor signature; passing null, or setting null afterwards, is
        /// not rejected here.
        /// </summary>
        [JsonProperty(PropertyName = "authenticationScheme")]
        public string AuthenticationScheme { get; set; }

        [JsonProperty(PropertyName = "clientId")]
        public string ClientId { get; set; }

        [JsonProperty(PropertyName = "clientSecret")]
        public string ClientSecret { get; set; }

        [JsonProperty(PropertyName = "authority")]
        public string Authority { get; set; }

        [JsonProperty(PropertyName = "logoutUrl")]
        public string LogoutUrl { get; set; }

        /// <summary>
        /// Nullable bools let null mean "not supplied", which stays distinct from false;
        /// IsExclusive below follows the same rule.
        /// </summary>
        [JsonProperty(PropertyName = "isActive")]
        public bool? IsActive { get; set; }

        [JsonProperty(PropertyName = "isExclusive")]
        public bool? IsExclusive { get; set; }

        /// <summary>
        /// A plain string, so Json.NET writes its contents as a JSON string value rather than a
        /// nested object.
        /// </summary>
        [JsonProperty(PropertyName = "settings")]
        public string Settings { get; set; }

    }
}
