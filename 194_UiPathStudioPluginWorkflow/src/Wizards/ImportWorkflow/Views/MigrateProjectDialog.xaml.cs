/*
 * Window that hosts the migration wizard: finishing it closes the window with a true dialog
 * result, and loading it moves focus to the Finish button.
 */
using System.Windows;
using System.Diagnostics.CodeAnalysis;
using UiPath.Studio.App.Desktop.ViewModels;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.App.Desktop;
using UiPath.Studio.Plugin.Workflow.Wizards.ImportWorkflow.Models;

namespace UiPath.Studio.Plugin.Workflow.Wizards.ImportWorkflow.Views
{
    [ExcludeFromCodeCoverage]
    public partial class MigrateProjectDialog : BaseWindow
    {
        public MigrateProjectDialog()
        {
            InitializeComponent();
        }

        private void Wizard_Finish(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to true before closing gives the caller of ShowDialog a true
            // result.
            DialogResult = true;
            Close();
        }

        private void Wizard_Loaded(object sender, RoutedEventArgs e)
        {
            Wizard.ButtonContainer.FinishButton.Focus();
        }
    }
}
