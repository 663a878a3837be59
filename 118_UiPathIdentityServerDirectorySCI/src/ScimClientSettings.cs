/*
 * Holds the connection and mapping settings for a SCIM client: endpoint, authentication type and
 * credentials. Strings default to empty and the attribute mapper defaults to a new instance.
 */
using System.Net.Http.Headers;
using UiPath.IdentityServer.Directory.DataContracts;

namespace UiPath.IdentityServer.Directory.SCIM.Read
{
    public class ScimClientSettings
    {
        public const string HttpClientName = "ScimClient";

        /// <summary>
        /// Timeout default in seconds; nothing in this class applies it.
        /// </summary>
        public const int RequestTimeoutDefaultSeconds = 60;

        public ScimAuthenticationType AuthenticationType { get; set; }

        public string Username { get; set; } = string.Empty;

        public string ScimEndpoint { get; set; } = string.Empty;

        public string Secret { get; set; } = string.Empty;

        public DirectoryProvisioningAttributeMapper AttributeMapper { get; set; } = new DirectoryProvisioningAttributeMapper();

    }
}
