/*
 * Declares the Redmine operations the connector uses: reading a project and its trackers,
 * creating, updating and relating issues, attaching files, and streaming a project's issues of
 * given trackers that were created or updated after a time. In RedmineApiClient, Initialize must
 * run before any other member, because every request builds its HTTP client from the stored
 * configuration.
 */
using UiPath.TestManagementHub.RedmineApi.Serialization.Get;
using UiPath.TestManagementHub.RedmineApi.Serialization.Post;

namespace UiPath.TestManagementHub.RedmineApi
{
    public interface IRedmineApiClient
    {
        Task<IEnumerable<RedmineTracker>> GetRedmineTrackersByProjectIdentifierAsync(string projectIdentifier);
        Task<RedmineProject> GetRedmineProjectByProjectIdentifierAsync(string projectIdentifier, bool includeTracker = false);
        Task<RedmineIssue> CreateRedmineIssueAsync(int redmineProjectId, int redmineTrackerId, string subject, string description);
        Task PatchRedmineIssueAsync(int redmineIssueId, PatchRedmineIssue patchRedmineIssue);
        Task AddAttachmentAsync(int redmineIssueId, string fileName, byte[] content, string contentType);
        Task AddRelatedIssueAsync(int redmineIssueId, int relatedIssue);
        /// <summary>
        /// The task yields a lazily paged sequence; in RedmineApiClient no request is sent until it
        /// is enumerated.
        /// </summary>
        Task<IAsyncEnumerable<RedmineIssue>> GetRedmineIssuesByProjectIdAndTrackerIdsAndUpdatedAfterAsync(int projectId, int[] trackerIds, DateTime dateTime);
        Task<IAsyncEnumerable<RedmineIssue>> GetRedmineIssuesByProjectIdAndTrackerIdsAndCreatedAfterAsync(int projectId, int[] trackerIds, DateTime dateTime);
        void Initialize(RedmineConfiguration configuration);
    }
}
