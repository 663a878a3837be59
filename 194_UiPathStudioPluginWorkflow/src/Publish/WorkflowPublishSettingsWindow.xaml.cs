/*
 * Hosts the publish wizard as a dialog whose DataContext must be an IPublishWizardViewModel,
 * checked both on load and on finish. On load it may show a warning in the info bar, driven by the
 * view model's UI settings. Finish sets DialogResult true only when the view model confirms, while
 * Cancel sets it false. Info bar requests are forwarded to the infoBar control.
 */
using System.Windows;
using UiPath.Studio.App.Desktop.Behaviors;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;

namespace UiPath.Studio.Plugin.Workflow.Publish
{
    public partial class WorkflowPublishSettingsWindow : BaseWindow, IInfoBarService
    {
        /// <summary>
        /// The id of the message currently shown on the InfoBar of this window
        /// </summary>
        public int? CurrentInfoBarMessageId => infoBar.CurrentMessageId;

        public WorkflowPublishSettingsWindow()
        {
            InitializeComponent();
            new OpenDocumentationBehavior().Attach(this);
            // The DataContext check runs on Loaded rather than here, so a DataContext assigned
            // after construction is still seen.
            Loaded += WorkflowPublishSettingsWindow_Loaded;
        }

        private void WorkflowPublishSettingsWindow_Loaded(object sender, RoutedEventArgs e) 
        {
            if (!(DataContext is IPublishWizardViewModel publishWizardViewModel))
            {
                throw new System.ArgumentException("DataContext");
            }

            if (publishWizardViewModel.PublishContext.UiSettings.ShowInteractiveActivitiesWarning)
            {
                ShowInfoBar(new InfoBarMessage(strings.OrchestrationAndBackgroundProcessInfoText, null, false, "WarningIcon"));
            }
        }

        private void Wizard_Finish(object sender, RoutedEventArgs e)
        {
            if (!(DataContext is IPublishWizardViewModel publishWizardViewModel))
            {
                throw new System.ArgumentException("DataContext");
            }

            // When ConfirmPublish returns false, the window stays open and DialogResult is left
            // unset.
            if (publishWizardViewModel.ConfirmPublish())
            {
                DialogResult = true;
                Close();
            }
        }

        private void Wizard_Cancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        public int ShowInfoBar(InfoBarMessage message) 
        {
            return infoBar.ShowMessage(message);
        }

        /// <summary>
        /// The explicit interface member returns the id as nullable by wrapping the public int
        /// result.
        /// </summary>
        int? IInfoBarService.ShowInfoBar(InfoBarMessage message) => ShowInfoBar(message);
        
        /// <summary>
        /// Passes id straight to infoBar.Hide, with null used when no id is given.
        /// </summary>
        public void CloseInfoBar(int? id = null) 
        {
            infoBar.Hide(id);
        }
    }
}
