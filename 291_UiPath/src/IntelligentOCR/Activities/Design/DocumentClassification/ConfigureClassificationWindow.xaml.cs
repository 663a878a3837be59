/*
 * Builds the WPF dialog for configuring document classifiers. The async Create factory checks its
 * inputs, builds the view model with a themed dialog service and a file-based taxonomy provider,
 * and awaits the view model's Initialize before it constructs the window. The constructor then
 * adds one data grid column per classifier and makes the view model the DataContext.
 * GetConfiguration later reads the edited result back from that same view model. The order matters
 * because building the columns indexes the header view models by classifier id, which must already
 * exist when the constructor runs.
 */
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using UiPath.IntelligentOCR.Activities.Design.DocumentClassification.ConfigureClassifiers;
using UiPath.IntelligentOCR.Activities.Design.DocumentClassification.Templates;
using UiPath.IntelligentOCR.Activities.Design.DocumentClassification.ViewModels;
using UiPath.IntelligentOCR.Activities.DocumentClassification.TaxonomyMappings;
using UiPath.TorvaVio.TaxonomyManager.Storage.Local;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.WPF.Dialog;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentClassification
{
    /// <summary>
    /// Interaction logic for ConfigureClassificationWindow.xaml
    /// </summary>
    public partial class ConfigureClassificationWindow : Window
    {
        /// <summary>
        /// Plain property with a private setter, assigned once as the last step of the constructor.
        /// </summary>
        public string DescriptionText { get; private set; }
        private readonly ClassificationConfigViewModel _classifierViewModel;

        /// <summary>
        /// Private, so the only way in is through Create, which guarantees the view model has
        /// finished initializing before the columns are built.
        /// </summary>
        private ConfigureClassificationWindow(
            ImmutableArray<IClassifierProxy> classifiers,
            ClassificationConfigViewModel classifierViewModel,
            string descriptionText)
        {
            InitializeComponent();
            _classifierViewModel = classifierViewModel;
            // Runs before DataContext is set; it needs a header view model for each classifier id
            // in the array.
            InitializeView(classifiers, _classifierViewModel);
            DataContext = _classifierViewModel;
            DescriptionText = descriptionText;
        }

        /// <summary>
        /// Hands back whatever the view model holds at the moment of the call, so it reflects the
        /// user's edits made so far.
        /// </summary>
        internal ClassifierTaxonomyConfiguration GetConfiguration()
        {
            return _classifierViewModel.GetConfiguration();
        }

        /// <summary>
        /// Throws through Check when there are no classifiers, the taxonomy path is empty or the
        /// configuration is null; onSaveCallback is passed to the view model as given.
        /// </summary>
        internal static async Task<ConfigureClassificationWindow> Create(
            ImmutableArray<IClassifierProxy> classifiers,
            string taxonomyPath,
            ClassifierTaxonomyConfiguration configuration,
            System.Action onSaveCallback,
            string descriptionText,
            bool showConfidenceSetting = true)
        {
            Check.NotEmpty(classifiers, nameof(classifiers));
            Check.NotEmpty(taxonomyPath, nameof(taxonomyPath));
            Check.NotNull(configuration, nameof(configuration));


            var dialogService = new ThemedDialogService(null);
            var classifierViewModel = new ClassificationConfigViewModel(dialogService,
                                                                        classifiers, configuration, onSaveCallback, showConfidenceSetting);
            var taxonomyProvider = new FileTaxonomyProvider(taxonomyPath);
            // Awaited here, before the window exists, because InitializeView reads
            // ClassifierHeaderViewModels as soon as the constructor runs.
            await classifierViewModel.Initialize(taxonomyProvider);

            return new ConfigureClassificationWindow(classifiers, classifierViewModel, descriptionText);
        }

        private void InitializeView(ImmutableArray<IClassifierProxy> classifiers, ClassificationConfigViewModel mainViewModel)
        {
            // Star width, so all classifier columns share the leftover grid width equally;
            // MinWidth 175 below keeps each from shrinking further.
            var defaultColumnSize =  (DataGridLength) new DataGridLengthConverter().ConvertFromString("*");
            // One column per classifier, added in the order of the array.
            foreach (string id in classifiers.Select(c => c.Id))
            {
                // The header shows the classifier's header view model through the
                // ClassifierColumnHeaderTemplate resource, and the cell template is built for this
                // classifier id.
                var newColumn = new DataGridTemplateColumn
                                {
                                    Header = new DataGridColumnHeader
                                             {
                                                 Content = mainViewModel.ClassifierHeaderViewModels[id],
                                                 ContentTemplate =
                                                     (DataTemplate) Resources[
                                                         "ClassifierColumnHeaderTemplate"]
                                             },
                                    CellTemplate = ConfigureClassificationDynamicTemplates.CreateDocumentTypeCellTemplate(id),
                                    Width = defaultColumnSize,
                                    MinWidth = 175d
                                };

                ClassifierDataGrid.Columns.Add(newColumn);
            }
        }
    }
}
