/*
 * Declares what a Jira client can do over one configured connection: look up projects, create
 * issues and links, attach files, read custom fields, write automation text into a field and count
 * defects. Initialize supplies the connection settings. The base implementation reads those
 * settings on every request, so Initialize must be called first.
 */
using System;
using System.Threading.Tasks;

using JiraReqModel = UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;

using UiPath.TestManagementHub.JiraApi.Serialization.Get;
using UiPath.TestManagementHub.JiraApi.Serialization.Post;

namespace UiPath.TestManagementHub.JiraApi
{
    public interface IJiraApiClient
    {
        Task<JiraProject> GetProjectByPrefixAsync(string prefix);
        Task<JiraIssue> CreateJiraIssueAsync(CreateJiraIssue createJiraIssue);
        Task<JiraIssueLinks> GetJiraIssueLinksAsync();
        Task CreateJiraIssueLinkAsync(CreateJiraIssueLink createJiraIssueLink);
        /// <summary>
        /// The attachment arrives as Base64 text and is decoded before upload.
        /// </summary>
        Task AddAttachmentToIssueAsync(string base64string, string issueKey, string fileName);
        Task<JiraCustomFields> GetCustomFieldByNameAsync(string customFieldName);
        Task<JiraIssueField> GetJiraIssueFieldAsync(string issueKey, string issueFieldName);
        /// <summary>
        /// In the base implementation, a null automationId resets the field to the no-automation
        /// text.
        /// </summary>
        Task UpdateJiraIssueAutomationAsync(string issueKey, string customFieldId, Guid? automationId, string automationProject, string automationTestCase);
        Task<bool> UiPathAutomationExistsForIssueAsync(string issueKey, string customFieldId);
        Task<int> GetDefectCount(JiraReqModel.DefectCountModel model);
        void Initialize(JiraConfiguration configuration);
    }
}
