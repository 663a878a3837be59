/*
 * Defines the activity coverage tool window. It docks on the right in both layouts, takes its icon
 * brush from the resource icon service, and shows an activity coverage panel bound to the injected
 * view model.
 */
using System.Windows;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.Interfaces;
using UiPath.Studio.Shared.ViewModels;

namespace UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.Views
{
    public class ActivityCoverageViewer : ToolWindowBase
    {
		public override string DisplayName => LocalizationResources.strings.ActivityCoverage_ToolWindow_Title;
        private const string ExecutionTrailIconUri = "ShowExecutionTrail";

        public ActivityCoverageViewer(IResourceIconsService resourceService, IActivityCoverageViewModel viewModel)
        {
            // Both layouts dock the window on the right.
            SetInitialState(LayoutType.OneRowPerColumn, ToolWindowState.CreateRight());
            SetInitialState(LayoutType.Compact, ToolWindowState.CreateRight());
            // The brush is looked up by the key constant, not loaded from a file path.
            IconBrush = resourceService.GetBrushFromKey(ExecutionTrailIconUri);
            WindowContent = new ActivityCoveragePanel(viewModel);
        }
    }
}
