/*
 * Wizard page for the migration settings. Labels use a shared size group, and on load the location
 * box is scrolled to the end of its text.
 */
using System.Windows;
using System.Diagnostics.CodeAnalysis;
using UiPath.Studio.App.Desktop.ViewModels;
using UiPath.Studio.Plugin.Workflow.Wizards.ImportWorkflow.Models;

namespace UiPath.Studio.Plugin.Workflow.Wizards.ImportWorkflow.Views
{
    [ExcludeFromCodeCoverage]
    public partial class ProjectMigrationPage
    {
        /// <summary>
        /// Name of the shared size group the page's labels use, so the label column keeps one
        /// width.
        /// </summary>
        public const string SharedSizeGroup_Labels = "SharedSizeGroup_Labels";

        public ProjectMigrationPage()
        {
            InitializeComponent();
            Loaded += ProjectMigrationPage_Loaded;
        }

        private void ProjectMigrationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // The caret is placed after the last character, and the box scrolls to it, so the end
            // of a long path is shown rather than its start.
            ProjectLocationTextBox.CaretIndex = ProjectLocationTextBox.Text.Length;
            var rect = ProjectLocationTextBox.GetRectFromCharacterIndex(ProjectLocationTextBox.CaretIndex);
            ProjectLocationTextBox.ScrollToHorizontalOffset(rect.Right);
        }
    }
}
