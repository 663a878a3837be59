/*
 * Code-behind for the save-copy window, where finishing the wizard triggers the view model's
 * asynchronous OK command.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Shell.WebProjects.ViewModels;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;

namespace UiPath.Studio.Shell.WebProjects.Views
{
    [ExcludeFromCodeCoverage]
    public partial class SaveAsProjectDialog : BaseWindow
    {
        public SaveAsProjectDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This expects DataContext to be a SaveProjectCopyViewModel, because the as-cast yields
        /// null for any other type.
        /// </summary>
        private void Wizard_Finish(object sender, RoutedEventArgs e)
        {
            (DataContext as SaveProjectCopyViewModel).OkCommandAsync.Execute();
        }
    }
}
