/*
 * Extends the Jira API client contract with an asynchronous lookup of the server URL.
 */
using System.Threading.Tasks;
using UiPath.TestManagementHub.JiraApi;

namespace UiPath.TestManagementHub.JiraCloudOAuth.Connector.Services
{
    public interface IJiraCloudOAuthApiClient : IJiraApiClient
    {
        Task<string> GetServerUrlAsync();
    }
}
