namespace UiPath.Studio.Plugin.Workflow.TextExpressionCleanup
{
    /// <summary>Cleans the text expressions of a workflow that is open in a designer, through the designer's model.</summary>
    internal interface ICleanupDesignerOpenedWorkflow : ICleanupWorkflow
    {
    }
}
