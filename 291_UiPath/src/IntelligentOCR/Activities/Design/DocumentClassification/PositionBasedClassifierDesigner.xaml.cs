/*
 * Designer for a position-based classifier whose Manage Templates button requires a PersistenceId
 * on the model item. Without one, it shows the parent-validation error naming the Classify
 * Document Scope activity and stops. Otherwise it builds a model-item persistence object from the
 * designer services, model item and dispatcher. It then opens template storage under
 * .local\PositionData keyed by that id and shows the template manager modally with the taxonomy
 * path. The storage is disposed once the dialog closes.
 */
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using UiPath.IntelligentOCR.Activities.Design.DocumentExtraction;
using UiPath.IntelligentOCR.Activities.Properties;
using UiPath.TorvaVio.PositionBasedExtraction.Storage;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Views;
using UiPath.TorvaVio.WPF;
using UiPath.TorvaVio.WPF.Dialog;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentClassification
{
    /// <summary>
    /// Interaction logic for PositionBasedClassifierDesigner.xaml
    /// </summary>
    public partial class PositionBasedClassifierDesigner
    {
        private IDialogService _dialogService;

        public PositionBasedClassifierDesigner()
        {
            this.InitializeComponent();
            this._dialogService = new ThemedDialogService(null);
        }

        private void ManageTemplates_Click(object sender, RoutedEventArgs e)
        {
            // The null-conditionals turn a missing property or an unset value into null instead of
            // throwing.
            string identifierPersistenceId = (string)this.ModelItem.Properties["PersistenceId"]?.Value?.GetCurrentValue();


            // Both null and empty ids take this branch, so the template manager never opens
            // without a key.
            if (string.IsNullOrEmpty(identifierPersistenceId))
            {
                var message = string.Format(
                            CultureInfo.CurrentCulture,
                            UiPath_IntelligentOCR_Activities.ValidateParentError,
                            UiPath_IntelligentOCR_Activities.ClassifyDocumentScopeDisplayName);

                this._dialogService.ShowMessage(message);
                return;
            }

            IFormTemplatesPersistenceObject persistenceManager = new FormTemplatesModelItemPersistence(
                this.Context.Services,
                this.ModelItem,
                this.Dispatcher);

            // The using block keeps the storage alive for the whole modal session and disposes it
            // when ShowDialog returns.
            using (var storage = new FormTemplateStorage(".local\\PositionData", identifierPersistenceId, persistenceManager))
            {
                Window templatesWindow = new TemplateManagerWindow("DocumentProcessing\\taxonomy.json", storage, false, false);

                templatesWindow.TrySetWindowProportionalToParentSize(this, 0.5, 1.0 / 3.0);
                templatesWindow.ShowDialog();
            }
        }
    }
}
