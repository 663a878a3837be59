/*
 * Receives the id, key and self address returned after creating an issue.
 */
namespace UiPath.TestManagementHub.JiraApi.Serialization.Get
{
    public class JiraIssue
    {
        public int Id { get; set; }
        public string Key { get; set; }
        public string Self { get; set; }
    }
}
