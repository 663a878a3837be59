/*
 * Drives the classifier mapping dialog as a grid with one row per taxonomy document type and one
 * column per classifier. The constructor builds the column headers and commands. Initialize must
 * then finish before anything reads GridRows: it loads the taxonomy, builds the rows and stores
 * the baseline configuration. Each header's capability request fills
 * DocumentTypeCapabilitiesByClassifier and pushes the document type options into that classifier's
 * cell in every row. GetConfiguration, the Cancel dirty check and Save all turn the current state
 * into a configuration through ClassifierConfigModelConverter.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts.Classification;
using UiPath.IntelligentOCR.Activities.Design.DocumentClassification.ConfigureClassifiers;
using UiPath.IntelligentOCR.Activities.Design.Properties;
using UiPath.IntelligentOCR.Activities.DocumentClassification.TaxonomyMappings;
using UiPath.TorvaVio.Data.Taxonomy;
using UiPath.TorvaVio.TaxonomyManager.Storage.Local;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.WPF;
using UiPath.TorvaVio.WPF.Behaviors;
using UiPath.TorvaVio.WPF.Dialog;
using UiPath.TorvaVio.WPF.ViewModels;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentClassification.ViewModels
{
    internal class ClassificationConfigViewModel : ViewModelBase, ICancelConfirmation
    {
        private readonly ImmutableArray<IClassifierProxy> _classifiers;
        private readonly ApplicationCommandsFactory _applicationCommandsFactory;
        private readonly IDialogService _dialogService;

        /// <summary>
        /// Serves as the baseline for the Cancel dirty check. After Initialize it is replaced by
        /// the converter's output for the freshly built grid.
        /// </summary>
        private ClassifierTaxonomyConfiguration _existingConfiguration;

        private ImmutableArray<ClassifierMappingsRowViewModel> _gridLines;
        private DocumentTaxonomy _documentTaxonomy;

        public event EventHandler OnCancelConfirmed;

        public ClassificationConfigViewModel(
            IDialogService dialogService,
            ImmutableArray<IClassifierProxy> classifiers,
            ClassifierTaxonomyConfiguration configuration,
            Action onSaveCallback,
            bool showConfidenceSetting = true)
        {
            Check.NotNull(dialogService, nameof(dialogService));
            Check.NotEmpty(classifiers, nameof(classifiers));
            Check.NotNull(configuration, nameof(configuration));

            _dialogService = dialogService;
            _existingConfiguration = configuration;
            _classifiers = classifiers;
            _applicationCommandsFactory = new ApplicationCommandsFactory(dialogService);

            // Keeps the classifiers' order. The converter and each row read their columns from
            // this list.
            ClassifierIds = _classifiers.Select(e => e.Id).ToImmutableArray();
            ClassifierHeaderViewModels = CreateColumnHeaderViewModels(_classifiers, configuration.ClassifierMinimumConfidence, showConfidenceSetting);
            // Seeds the capability cache with the document types already stored in the
            // configuration. The capability handler later writes into this dictionary.
            DocumentTypeCapabilitiesByClassifier = _existingConfiguration.DocumentTypesByPersistenceId;

            InitializeCommands(onSaveCallback);
        }

        public IEnumerable<string> ClassifierIds { get; }

        public RelayCommand CancelCommand { get; private set; }

        public ActionContext CancelCommandActionContext { get; private set; }

        public RelayCommand SaveCommand { get; private set; }

        public ImmutableDictionary<string, ClassificationConfigHeaderViewModel> ClassifierHeaderViewModels { get; }

        public ImmutableArray<ClassifierMappingsRowViewModel> GridRows
        {
            get => _gridLines;
            private set
            {
                _gridLines = value;
                OnPropertyChanged(nameof(GridRows));
            }
        }

        internal Dictionary<string, string[]> DocumentTypeCapabilitiesByClassifier { get; }

        public async Task Initialize(IFileTaxonomyProvider fileTaxonomyProvider)
        {
            Check.NotNull(fileTaxonomyProvider, nameof(fileTaxonomyProvider));

            // Uses CancellationToken.None, so the load cannot be cancelled.
            _documentTaxonomy = await fileTaxonomyProvider.LoadDocumentTaxonomyAsync(CancellationToken.None);
            GridRows = CreateGridRows(_documentTaxonomy, ClassifierIds, _existingConfiguration);

            // Rebuilds the baseline from the grid through the same converter that GetConfiguration
            // uses. The dirty check then compares two converter outputs, so a grid opened and left
            // unchanged matches the baseline. Comparing against the raw input would count any
            // normalisation the converter does, such as reformatting confidences, as an edit.
            var configuration = ModelConversion.ClassifierConfigModelConverter.GetConfiguration(this, _documentTaxonomy);
            _existingConfiguration = configuration;
        }

        public ClassifierTaxonomyConfiguration GetConfiguration()
        {
            return ModelConversion.ClassifierConfigModelConverter.GetConfiguration(this, _documentTaxonomy);
        }

        /// <summary>
        /// Save is refused when any cell in any row, or any column header, reports errors.
        /// </summary>
        private bool HasErrorsAtAnyLevel()
        {
            return GridRows.Any(row => row.HasErrorsAtAnyLevel())
                || ClassifierHeaderViewModels.Any(pair => pair.Value.HasErrors);
        }

        /// <summary>
        /// existingConfig maps classifier id to minimum confidence. A classifier with no entry gets
        /// null, which the header turns into "0". The builder's Add throws if two classifiers share
        /// an id.
        /// </summary>
        private ImmutableDictionary<string, ClassificationConfigHeaderViewModel> CreateColumnHeaderViewModels(
            IEnumerable<IClassifierProxy> classifiers, 
            Dictionary<string, string> existingConfig,
            bool showConfidenceSetting = true)
        {
            var builder = ImmutableDictionary.CreateBuilder<string, ClassificationConfigHeaderViewModel>();

            foreach (var classifier in classifiers)
            {
                var classifierId = classifier.Id;

                existingConfig.TryGetValue(classifierId, out var minimumConfidence);

                var viewModel = new ClassificationConfigHeaderViewModel(
                    classifier,
                    minimumConfidence, 
                    showConfidenceSetting);

                viewModel.GetCapabilitiesRequestedEventHandler += ClassificationConfigHeaderViewModelOnGetCapabilitiesRequestedEventHandler;

                builder.Add(classifierId, viewModel);
            }

            return builder.ToImmutable();
        }

        /// <summary>
        /// This is async void, so an exception would not reach the caller. Every failure is caught
        /// and traced instead, including Single throwing when the id matches no classifier or more
        /// than one. An empty capability list returns early, so the options a row already has are
        /// kept. Otherwise the document types are cached for the classifier, and each row's cell
        /// for that classifier is given them as dropdown options.
        /// </summary>
        private async void ClassificationConfigHeaderViewModelOnGetCapabilitiesRequestedEventHandler(object sender, string classifierId)
        {
            try
            {
                var capabilities = await GetClassifierCapabilities(_classifiers.Single(e => e.Id == classifierId));

                if (capabilities.Any() == false)
                {
                    return;
                }

                DocumentTypeCapabilitiesByClassifier[classifierId] = capabilities.Select(c => c.DocumentType).ToArray();

                foreach (var row in GridRows)
                {
                    if (row.ClassifierConfig.TryGetValue(classifierId, out var config))
                    {
                        config.SetOptions(DocumentTypeCapabilitiesByClassifier[classifierId]);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError($"Error getting capabilities for {classifierId}. Exception: {ex}");
            }
        }

        /// <summary>
        /// A classifier that throws NotImplementedException is logged as a warning and treated like
        /// one that returns null: both give an empty array. Any other exception propagates to the
        /// event handler's catch.
        /// </summary>
        private static async Task<ClassifierDocumentTypeCapability[]> GetClassifierCapabilities(IClassifierProxy classifier)
        {
            ClassifierDocumentTypeCapability[] capabilities = null;

            try
            {
                capabilities = await classifier.GetCapabilitiesAsync();
            }
            catch (System.NotImplementedException)
            {
                Trace.TraceWarning($"'{classifier.Name}' does not implement GetCapabilities");
            }
            return capabilities ?? new ClassifierDocumentTypeCapability[0];
        }
        /// <summary>
        /// Builds one row per document type, in taxonomy order. Each row reads its initial mappings
        /// and options from existingConfig.
        /// </summary>
        private ImmutableArray<ClassifierMappingsRowViewModel> CreateGridRows(DocumentTaxonomy documentTaxonomy, IEnumerable<string> classifierIds, ClassifierTaxonomyConfiguration existingConfig)
        {
            var builder = ImmutableArray.CreateBuilder<ClassifierMappingsRowViewModel>();
            foreach (var dt in documentTaxonomy.DocumentTypes)
            {
                var rowViewModel = new ClassifierMappingsRowViewModel(
                    dt,
                    dt.DocumentTypeId, 
                    dt.Name,
                    classifierIds,
                    existingConfig
                );
                builder.Add(rowViewModel);
            }

            return builder.ToImmutable();
        }

        private void OnCloseConfirmed()
        {
            OnCancelConfirmed?.Invoke(this, EventArgs.Empty);
        }

        private void InitializeCommands(Action onSaveCallback)
        {
            // The first delegate raises OnCancelConfirmed. The second does nothing.
            CancelCommandActionContext = new ActionContext(
                OnCloseConfirmed,
                () => { }
            );

            // Cancel counts as dirty when the current converter output differs from the baseline.
            // In that case it asks the user to confirm with the unsaved-changes message.
            CancelCommand = _applicationCommandsFactory.CreateDirtyCheckCommand(
                isDirty: () => !GetConfiguration().Equals(_existingConfiguration),
                confirmMessage: Properties.UiPath_IntelligentOCR_Activities_Design.ConfigureWizard_ConfirmUnsavedChanges,
                confirmTitle: Properties.UiPath_IntelligentOCR_Activities_Design.ConfigureClassificationWizard_ConfirmUnsavedChangesTitle
            );

            // A null callback is replaced with a no-op, so saveAction can call it unconditionally.
            onSaveCallback ??= () => { };
            // Save is blocked while HasErrorsAtAnyLevel is true. When it proceeds,
            // OnCancelConfirmed is raised before the callback runs, so listeners to that event
            // close the dialog on both Save and Cancel.
            SaveCommand = _applicationCommandsFactory.CreateErrorCheckingSaveCommand(
                errorCheck: HasErrorsAtAnyLevel,
                saveAction: () =>
                {
                    OnCloseConfirmed();
                    onSaveCallback();
                },
                error: Properties.UiPath_IntelligentOCR_Activities_Design.ConfigureWizard_CannotSaveWithErrors
            );
        }
    }
}
