namespace UiPath.Studio.Plugin.Workflow.TextExpressionCleanup
{
    /// <summary>Cleans the text expressions of a workflow file that is not open in a designer.</summary>
    internal interface ICleanupClosedWorkflow : ICleanupWorkflow
    {
    }
}
