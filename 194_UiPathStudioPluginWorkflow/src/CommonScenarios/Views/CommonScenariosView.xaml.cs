/*
 * Code-behind for the scenario picker window. A double-click in the list runs the selected group's
 * selected scenario through the view model and then closes the window.
 */
using System.Windows.Controls;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls;
using System.Windows;
using UiPath.Studio.Plugin.Workflow.CommonScenarios.ViewModels;

namespace UiPath.Studio.Plugin.Workflow.CommonScenarios.Views
{
    public partial class CommonScenariosView : GlassWindow
    {
        public CommonScenariosView()
        {
            InitializeComponent();
        }

        private void ListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Nothing happens unless all three hold: the data context is the scenarios view model,
            // a group is selected, and that group has a selected scenario. The window closes only
            // after the scenario has run.
            if (DataContext is CommonScenariosViewModel vm 
                && ScenarioListBox.SelectedItem is ScenarioGroup group
                && group.SelectedScenario is ScenarioDetails scenario)
            {
                vm.ExecuteScenario(scenario.Scenario);
                Close();
            }
        }
    }
}
