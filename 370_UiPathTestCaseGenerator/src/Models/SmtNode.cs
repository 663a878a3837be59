namespace UiPath.TestCaseGenerator.Models
{
    /// <summary>
    /// One step of a path, inside the workflow that WorkflowName names.
    /// </summary>
    public class SmtNode
    {
        public string Id { get; set; }

        public string WorkflowName { get; set; }
    }
}
