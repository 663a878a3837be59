/*
 * Holds the relative resource names that the client appends after its REST API prefix. It also
 * holds the absolute Jira Cloud addresses for the OAuth token, the accessible resources and the
 * API base. The class is abstract, so its constants are reached through the type name.
 */
namespace UiPath.TestManagementHub.JiraApi
{
	public abstract class Endpoints
    {
        public const string PROJECT = "project";
        public const string ISSUE = "issue";
        public const string ISSUETYPE = "issuetype";
        public const string SEARCH = "search";
        public const string ISSUELINKTYPE = "issueLinkType";
        public const string ISSUELINK = "issueLink";
        public const string CUSTOM_FIELDS = "customFields";
        public const string EDIT_META = "editmeta";
        public const string ACCESS_TOKEN_URL = "https://auth.atlassian.com/oauth/token";
        public const string ACCESSIBLE_RESOURCES_URL = "https://api.atlassian.com/oauth/token/accessible-resources";
        public const string JIRA_CLOUD_OAUTH_BASEURL = "https://api.atlassian.com/ex/jira";
    }
}
