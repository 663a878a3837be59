/*
 * Carries a name and key pair for an issue field, matched to JSON by property name.
 */
namespace UiPath.TestManagementHub.JiraApi.Serialization.Get
{
    /// <summary>
    /// Deserialization class
    /// </summary>
    public class JiraIssueField
    {
        public string Name { get; set; }
        public string Key { get; set; }
    }
}
