namespace UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.Interfaces
{
    /// <summary>
    /// A test case node under a covered workflow in the coverage tree.
    /// </summary>
    internal interface ICoveringTestCase : ICoveredWorkflow
    {
    }
}
