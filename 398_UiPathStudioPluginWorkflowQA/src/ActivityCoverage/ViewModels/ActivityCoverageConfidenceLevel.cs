/*
 * Three confidence levels, in rising order, for activity coverage.
 */
namespace UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.ViewModels
{
    public enum ActivityCoverageConfidenceLevel
    {
        Low,
        Medium,
        High
    }
}
