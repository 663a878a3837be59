using UiPath.Studio.App.Desktop.MVVM.Commands;

namespace UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.Interfaces
{
    /// <summary>
    /// The coverage tool window's view model: which activities the designer marks, and clearing the coverage.
    /// </summary>
    public interface IActivityCoverageViewModel
    {
        Command ClearCommand { get; }

        bool ShowCoveredActivities { get; set; }

        bool ShowUncoveredActivities { get; set; }
    }
}
