using System.Windows;
using System.Windows.Input;
using UiPath.Studio.App.Desktop.Windows;

namespace UiPath.Studio.Plugin.Workflow
{
    public partial class NewTemplateWizardWindow : BaseWindow
    {
        public NewTemplateWizardWindow(NewTemplateViewModel model)
        {
            DataContext = model;

            InitializeComponent();

            // Selects the prefilled name so that typing replaces it.
            NameTextBox.SelectAll();
        }

        #region Properties

        private NewTemplateViewModel Model => DataContext as NewTemplateViewModel;

        #endregion

        #region Event handling

        private void NewItemWizardWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && (Model?.IsValid ?? false))
            {
                // Return acts only when the model is valid, matching the Finish button's enabled
                // state.
                e.Handled = true; // otherwise ciuld be forwarded to child window, ActivityWindow, which opens another NewItemWizardWindow
                WizardPage_Finish(sender, e);
            }
            else if (e.Key == Key.Escape)
            {
                e.Handled = true; // otherwise ciuld be forwarded to child window, ActivityWindow, which closes the newly opened NewItemWizardWindow
                Close();
            }
        }

        /// <summary>
        /// Closes only when the user confirmed. A declined overwrite question keeps the dialog open
        /// so the name can be changed.
        /// </summary>
        private void WizardPage_Finish(object sender, RoutedEventArgs e)
        {
            Model?.Finish();
            if (Model?.UserConfirmedSelection ?? false)
            {
                Close();
            }
        }

        #endregion
    }
}
