/*
 * Lists the two OAuth grant types, spelled as the standard grant_type values.
 */
namespace UiPath.TestManagementHub.JiraCloudOAuth.Connector.Payloads
{
    public enum OAuthGrantType
    {
        authorization_code,
        refresh_token
    }
}
