/*
 * Status ids sent with new issues; CreateRedmineIssueAsync always uses Open (1).
 */
namespace UiPath.TestManagementHub.RedmineApi.Serialization.Post
{
    public enum RedmineIssueStatus
    {
        Open = 1
    }
}
