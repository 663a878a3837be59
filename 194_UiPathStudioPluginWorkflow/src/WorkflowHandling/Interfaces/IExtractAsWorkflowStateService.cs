namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling.Interfaces
{
    /// <summary>
    /// Tells the designer's behaviors that an Extract as Workflow is under way (its removal of the
    /// extracted activities is no user deletion).
    /// </summary>
    public interface IExtractAsWorkflowStateService
    {
        bool ExtractingAsWorkflow { get; }
    }
}
