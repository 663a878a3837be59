/*
 * Code-behind for the activity coverage indicator view: it loads the XAML layout and binds it to
 * the indicator view model given by the caller.
 */
using UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.Interfaces;
using UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.ViewModels;

namespace UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.Views
{
    /// <summary>
    /// Interaction logic for ActivityCoverageIndicator.xaml
    /// </summary>
    public partial class ActivityCoverageIndicator
    {
        public ActivityCoverageIndicator(ActivityCoverageIndicatorViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
