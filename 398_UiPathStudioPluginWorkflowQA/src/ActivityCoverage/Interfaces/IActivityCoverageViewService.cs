/*
 * Shows or hides the activity coverage panel on request.
 */
namespace UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.Interfaces
{
    internal interface IActivityCoverageViewService
    {
        void ShowActivityCoveragePanel();
        void HideActivityCoveragePanel();
    }
}
