using System.Diagnostics.CodeAnalysis;
using System.Windows;
using UiPath.Studio.Plugin.Workflow.Execution.Models;
using UiPath.Studio.Plugin.Workflow.Execution.ViewModels.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Execution.Views
{
    /// <summary>
    /// The remote debugging settings dialog over <see cref="IRemoteDebuggingSettingsViewModel"/>
    /// (its data context): Finish closes it with true; Cancel or closing it gives false.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class RemoteDebuggingSettingsWindow : Window
    {
        public RemoteDebuggingSettingsWindow()
        {
            InitializeComponent();
            DataContextChanged += (_, _) => UpdateRobotPanel();
            TargetComboBox.SelectionChanged += (_, _) => UpdateRobotPanel();
        }

        private void UpdateRobotPanel()
        {
            UnattendedRobotPanel.Visibility = (DataContext as IRemoteDebuggingSettingsViewModel)?.Target == RemoteDebuggingTarget.UnattendedRobot
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        private void FinishButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
