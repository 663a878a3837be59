/*
 * Carries the fields for creating an authentication setting and maps each one to a camelCase JSON
 * key through JsonProperty. The full constructor takes displayName and authenticationScheme as
 * positional parameters and every other field as an optional one that defaults to null. It calls
 * CustomInit last, so that hook can adjust the values already assigned. The parameterless
 * constructor leaves every property null before CustomInit runs.
 */
namespace UiPath.IdentityServer.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;

    public partial class AuthenticationSettingCommand
    {
        /// <summary>
        /// Initializes a new instance of the AuthenticationSettingCommand class.
        /// </summary>
        public AuthenticationSettingCommand()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the AuthenticationSettingCommand class.
        /// </summary>
        public AuthenticationSettingCommand(string displayName, string authenticationScheme, string type = default(string), string configuration = default(string), string allowedIdp = default(string), System.Guid? partitionGlobalId = default(System.Guid?), string displayIcon = default(string), string clientId = default(string), string clientSecret = default(string), string authority = default(string), string logoutUrl = default(string), bool? isActive = default(bool?), bool? isExclusive = default(bool?), string settings = default(string))
        {
            // The assignment order differs from the parameter order, but each line sets its own
            // property, so the order has no effect. displayName and authenticationScheme are
            // stored as given, with no null or empty check here.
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
            // Called after all fourteen assignments, so custom code sees the caller's values
            // rather than nulls.
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "configuration")]
        public string Configuration { get; set; }

        [JsonProperty(PropertyName = "allowedIdp")]
        public string AllowedIdp { get; set; }

        /// <summary>
        /// Nullable Guid, so leaving out partitionGlobalId in the constructor leaves this null
        /// rather than Guid.Empty.
        /// </summary>
        [JsonProperty(PropertyName = "partitionGlobalId")]
        public System.Guid? PartitionGlobalId { get; set; }

        [JsonProperty(PropertyName = "displayName")]
        public string DisplayName { get; set; }

        [JsonProperty(PropertyName = "displayIcon")]
        public string DisplayIcon { get; set; }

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
        /// Nullable bool, so null (not supplied) stays distinct from an explicit false; IsExclusive
        /// below follows the same rule.
        /// </summary>
        [JsonProperty(PropertyName = "isActive")]
        public bool? IsActive { get; set; }

        [JsonProperty(PropertyName = "isExclusive")]
        public bool? IsExclusive { get; set; }

        /// <summary>
        /// Typed as a string, so Json.NET writes whatever text is stored here as a JSON string
        /// value, not as a nested object.
        /// </summary>
        [JsonProperty(PropertyName = "settings")]
        public string Settings { get; set; }

    }
}
