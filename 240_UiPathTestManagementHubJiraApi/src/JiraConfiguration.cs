using System;
using System.Threading.Tasks;


namespace UiPath.TestManagementHub.JiraApi
{
    /// <summary>
    /// Encapsulates the Jira settings used
    /// </summary>
    public class JiraConfiguration
    {
        /// <summary>
        /// Unique Id.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// URL of the Jira server (that is exposing the REST API Services).
        /// </summary>
        public string ServerUrl { get; set; }

        /// <summary>
        /// Web URL of the Jira server.
        /// </summary>
        public string WebUrl { get; set; }

        /// <summary>
        /// Username used for authentication.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Password used for authentication.
        /// </summary>
        public string EncryptedPassword { get; set; }

        /// <summary>
        /// Supplies the plaintext password asynchronously alongside the stored encrypted value.
        /// </summary>
        public Task<string> PasswordTask { get; set; }

        /// <summary>
        /// Cloud API token used for authentication with Jira Cloud.
        /// </summary>
        public string EncryptedCloudApiToken { get; set; }

        /// <summary>
        /// Supplies the plaintext cloud token asynchronously alongside the stored encrypted value.
        /// </summary>
        public Task<string> CloudApiTokenTask { get; set; }

        /// <summary>
        /// Flag to check if the encryption is legacy.
        /// </summary>
        public bool IsLegacyEncryption { get; set; }

        /// <summary>
        /// OAuth service code used to obtain an access token.
        /// </summary>
        public string OAuthCode { get; set; }

        /// <summary>
        /// The id of the user whoever created the connection.
        /// </summary>
        public Guid? TMUserId { get; set; }
    }
}
