/*
 * Designer for a classifier training activity that edits keyword learning data. A click resolves a
 * keyword file path from the LearningFilePath and LearningData properties through a helper
 * restricted to JSON files. It then opens a modal window built from keyword vectors at that path
 * and the taxonomy at the project's fixed taxonomy path.
 */
using System.Activities.Presentation;
using System.Windows;
using UiPath.IntelligentOCR.Activities.Design.DocumentClassification;
using UiPath.IntelligentOCR.Activities.Design.Utils;
using UiPath.TorvaVio.WPF;
using UiPath.TorvaVio.WPF.Dialog;

namespace UiPath.IntelligentOCR.Activities.Design.Training
{
    public partial class IntelligentClassifierTrainerDesigner : ActivityDesigner
    {
        private static FileFilter Filter { get; } = 
            FileFilter.JsonFile;

        /// <summary>
        /// Dialog filter text computed from the same JSON filter that is passed to the helper.
        /// </summary>
        public static string LearningFileFilter 
            => FileFilterStrings.GetFilterString(Filter);

        public IntelligentClassifierTrainerDesigner()
        {
            InitializeComponent();
        }

        private void ManageLearning_Click(object sender, RoutedEventArgs e)
        {
            var dialogService = new ThemedDialogService((Window)null);

            var learningFilePathReference =
                ModelItem.Properties["LearningFilePath"];
            var learningDataPropertyReference =
                ModelItem.Properties["LearningData"];
            var helper =
                new ActivityFileDataHelper(dialogService,
                                           learningFilePathReference,
                                           learningDataPropertyReference,
                                           Filter);
            string keywordFilePath = helper.GetKeywordFilePath();
            // A null, empty or whitespace path ends the handler without opening any window.
            if (string.IsNullOrWhiteSpace(keywordFilePath))
                return;

            ShowKeywordConfigurationWizard("DocumentProcessing\\taxonomy.json", keywordFilePath);
        }

        private void ShowKeywordConfigurationWizard(string taxonomyPath, string keywordPath)
        {
            var window =
                new IntelligentClassifierWindow(new
                                                    TorvaVio.DocumentClassification.Storage.FileKeywordVectorProvider(keywordPath),
                                                new
                                                    TorvaVio.TaxonomyManager.Storage.Local.FileTaxonomyProvider(taxonomyPath),
                                                keywordPath);
            // Reads both providers before ShowDialog blocks this handler.
            window.LoadDataFromProviders();
            window.ShowDialog();
        }
    }
}
