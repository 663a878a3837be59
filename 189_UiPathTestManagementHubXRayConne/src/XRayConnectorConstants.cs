/*
 * Shared string constants for the Xray connector. ValidTokenPolicy names the authorization policy
 * on the webhook controller. CustomFieldName is the Jira field name the update-automation job
 * looks for on both cloud and on-premises servers. The lower-camel-case entries name individual
 * settings such as serverUrl and projectKey, and the rest give display text and the Basic and
 * Bearer scheme names.
 */
namespace UiPath.TestManagementHub.XRay.Connector
{
    public static class XRayConnectorConstants
    {
        public const string ValidTokenPolicy = "XRayTokenValid";

        public const string ConnectorType = "XRay";

        public const string ServerUrl = "serverUrl";
        public const string WebUrl = "webUrl";
        public const string Username = "username";
        public const string Password = "password";
        public const string CloudApiToken = "cloudApiToken";
        public const string ClientId = "clientId";
        public const string ClientSecret = "clientSecret";
        public const string ProjectKey = "projectKey";
        public const string ApiKey = "apiKey";

        public const string CustomFieldName = "UiPath Automation";

        public const string EncryptionPurpose = "xray protection purpose";

        public const string XrayCloudConnectorDisplayName = "Xray Cloud";
        public const string XrayCloudConnectorDescription = "This is an Xray connector for integrating Xray on Jira Cloud.";
        public const string BasicAuthScheme = "Basic";
        public const string BearerAuthScheme = "Bearer";
    }
}
