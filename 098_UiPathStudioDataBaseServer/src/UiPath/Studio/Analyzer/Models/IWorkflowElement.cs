namespace UiPath.Studio.Analyzer.Models
{
    /// <summary>
    /// An element of a parsed workflow, known by its id.
    /// </summary>
    public interface IWorkflowElement
    {
        string Id { get; }
    }
}
