namespace UiPath.Studio.Workflow.Shared.Triggers
{
    /// <summary>
    /// What the local triggers' start transform wrote: the generated workflow, and whether a run
    /// starts it instead of the project's starting workflow.
    /// </summary>
    public class TransformResult
    {
        public bool ReplaceStartingWorkflow { get; set; }

        public string GeneratedWorkflowAbsolutePath { get; set; }
    }
}
