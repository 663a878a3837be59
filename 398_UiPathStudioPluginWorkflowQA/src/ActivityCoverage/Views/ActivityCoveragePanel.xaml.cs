/*
 * Binds the activity coverage panel to the view model it is given.
 */
using UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.Views
{
    /// <summary>
    /// Interaction logic for ActivityCoveragePanel.xaml
    /// </summary>
    public partial class ActivityCoveragePanel
    {
        public ActivityCoveragePanel(IActivityCoverageViewModel viewModel)
        {
            // Set before InitializeComponent, so bindings find the view model while the controls
            // load.
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
