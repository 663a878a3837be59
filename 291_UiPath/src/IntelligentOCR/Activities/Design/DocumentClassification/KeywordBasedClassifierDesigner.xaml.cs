/*
 * Designer for a keyword-based classifier whose Manage Learning button resolves a JSON learning
 * file through ActivityFileDataHelper, bound to the LearningFilePath and LearningData properties.
 * If a path comes back, it opens a KeywordEditorWindow over that file and the taxonomy file.
 * Unlike the intelligent classifier designer, it makes no load call here, because the editor
 * window starts its own load on first activation.
 */
using System.Activities.Presentation;
using System.Windows;
using UiPath.IntelligentOCR.Activities.Design.Utils;
using UiPath.TorvaVio.DocumentClassification.Storage;
using UiPath.TorvaVio.TaxonomyManager.Storage.Local;
using UiPath.TorvaVio.WPF.Dialog;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentClassification
{
    /// <summary>
    /// Interaction logic for KeywordBasedClassifierDesigner.xaml
    /// </summary>
    public partial class KeywordBasedClassifierDesigner
    {
        public KeywordBasedClassifierDesigner()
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

            // A null, empty or whitespace path means no file was resolved, so the editor is not
            // opened.
            if (string.IsNullOrWhiteSpace(keywordFilePath))
            {
                return;
            }

            this.ShowKeywordConfigurationWizard("DocumentProcessing\\taxonomy.json", keywordFilePath);
        }

        private void ShowKeywordConfigurationWizard(string taxonomyPath, string keywordPath)
        {
            // Despite its name, this variable is the editor window itself; it is not set as an
            // owner anywhere here.
            var owner = new KeywordEditorWindow(new FileKeywordProvider(keywordPath),
                new FileTaxonomyProvider(taxonomyPath),
                keywordPath);

            owner.ShowDialog();
        }
    }
}
