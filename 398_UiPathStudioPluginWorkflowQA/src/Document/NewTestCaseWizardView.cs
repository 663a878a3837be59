/*
 * Hosts the new test case wizard window over a NewItemWizardViewModel, which it sets as the data
 * context before loading its markup. Return finishes the wizard only while the model reports
 * valid, and Escape always closes the window. Finishing closes the window only when the model's
 * Finish returns true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UiPath.Studio.App.Desktop.Windows;

namespace UiPath.Studio.Plugin.Workflow.QA.Document
{
    /// <summary>
    /// The wizard view for the creation of a new test case item.
    /// </summary>
    public partial class NewTestCaseWizardView : BaseWindow
    {
        public NewTestCaseWizardView(NewItemWizardViewModel model)
        {
            DataContext = model;

            InitializeComponent();

            // Selecting the whole name lets the user type over the suggested name straight away.
            NameTextBox.SelectAll();
        }

        /// <summary>
        /// This is null when the data context is not a NewItemWizardViewModel. Return and Finish
        /// then do nothing, while Escape still closes.
        /// </summary>
        private NewItemWizardViewModel Model => DataContext as NewItemWizardViewModel;

        private void NewTestCaseWizardView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (Model?.IsValid ?? false)
                {
                    e.Handled = true;
                    WizardPage_Finish(sender, e);
                    return;
                }
            }

            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                Close();
            }
        }

        private void WizardPage_Finish(object sender, RoutedEventArgs e)
        {
            if (Model?.Finish() ?? false)
                Close();
        }
    }
}
