/*
 * Groups an authentication setting's two nested parts, an external identity provider and a
 * directory connection, with two string type labels, each bound to a camelCase JSON key. Both
 * constructors assign their values first and then call CustomInit.
 */
namespace UiPath.IdentityServer.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    public partial class AuthenticationSettingDto
    {
        /// <summary>
        /// Initializes a new instance of the AuthenticationSettingDto class.
        /// </summary>
        public AuthenticationSettingDto()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the AuthenticationSettingDto class.
        /// </summary>
        public AuthenticationSettingDto(ExternalIdentityProviderDto externalIdentityProviderDto = default(ExternalIdentityProviderDto), DirectoryConnectionDto directoryConnectionDto = default(DirectoryConnectionDto), string authenticationSettingType = default(string), string hostConnectionType = default(string))
        {
            // Both nested DTO arguments default to null, so a caller may pass either one, both or
            // neither; nothing here requires one of them to be present.
            ExternalIdentityProviderDto = externalIdentityProviderDto;
            DirectoryConnectionDto = directoryConnectionDto;
            AuthenticationSettingType = authenticationSettingType;
            HostConnectionType = hostConnectionType;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        [JsonProperty(PropertyName = "externalIdentityProviderDto")]
        public ExternalIdentityProviderDto ExternalIdentityProviderDto { get; set; }

        [JsonProperty(PropertyName = "directoryConnectionDto")]
        public DirectoryConnectionDto DirectoryConnectionDto { get; set; }

        /// <summary>
        /// The type labels are plain strings, not enums, so any value the JSON carries is accepted
        /// unchanged.
        /// </summary>
        [JsonProperty(PropertyName = "authenticationSettingType")]
        public string AuthenticationSettingType { get; set; }

        [JsonProperty(PropertyName = "hostConnectionType")]
        public string HostConnectionType { get; set; }

    }
}
