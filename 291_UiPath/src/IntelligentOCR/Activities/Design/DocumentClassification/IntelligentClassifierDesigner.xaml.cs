/*
 * Designer for a classifier activity whose Manage Learning button resolves a learning file through
 * ActivityFileDataHelper. The helper is bound to the LearningFilePath and LearningData properties
 * and restricted to JSON files. The designer then opens an IntelligentClassifierWindow over that
 * file and the taxonomy file, starting the data load before showing the window modally.
 */
using System.Activities.Presentation;
using System.Windows;
using UiPath.IntelligentOCR.Activities.Design.DocumentClassification.ViewModels.IntelligentClassifier;
using UiPath.IntelligentOCR.Activities.Design.Utils;
using UiPath.TorvaVio.DocumentClassification.Storage;
using UiPath.TorvaVio.TaxonomyManager.Storage.Local;
using UiPath.TorvaVio.WPF.Dialog;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentClassification
{
    public partial class IntelligentClassifierDesigner
    {
        public IntelligentClassifierDesigner()
        {
            this.InitializeComponent();
        }

        private static FileFilter Filter => FileFilter.JsonFilesOnly;

        /// <summary>
        /// Exposes the same JSON-only filter as a dialog filter string.
        /// </summary>
        public static string LearningFileFilter => FileFilterStrings.GetFilterString(Filter);

        private void ManageLearning_Click(object sender, RoutedEventArgs e)
        {
            var dialogService = new ThemedDialogService(null);
            var helper = new ActivityFileDataHelper(
                dialogService,
                this.ModelItem.Properties["LearningFilePath"],
                this.ModelItem.Properties["LearningData"],
                Filter);

            var keywordFilePath = helper.GetKeywordFilePath();

            // A null, empty or whitespace path means no file was resolved, so no window is opened.
            if (string.IsNullOrWhiteSpace(keywordFilePath))
            {
                return;
            }

            this.ShowKeywordConfigurationWizard("DocumentProcessing\\taxonomy.json", keywordFilePath);
        }

        private void ShowKeywordConfigurationWizard(string taxonomyPath, string keywordPath)
        {
            var window = new IntelligentClassifierWindow(new FileKeywordVectorProvider(keywordPath),
                new FileTaxonomyProvider(taxonomyPath),
                keywordPath);

            // The returned Task is not awaited, so the modal dialog can open while the providers
            // are still loading.
            window.LoadDataFromProviders();
            window.ShowDialog();
        }
    }
}
