namespace UiPath.Studio.Plugin.Workflow.Shared.FindReferences.Models
{
    /// <summary>
    /// One place that a find-references query found.
    /// </summary>
    public interface IReferenceResult
    {
    }
}
