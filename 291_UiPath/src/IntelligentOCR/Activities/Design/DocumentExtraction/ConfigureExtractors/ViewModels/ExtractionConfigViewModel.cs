/*
 * Holds the state of a WPF dialog that maps each extractor onto the document types, fields and
 * field components of a taxonomy. The constructor builds one header view model per extractor, all
 * sharing one alias mapper, and wires the Cancel and Save commands. Initialize must then be
 * awaited: it loads the taxonomy, builds the grid rows and snapshots the configuration that
 * GetConfiguration and the dirty check depend on. When a header asks for capabilities, its
 * extractor is queried asynchronously, the results are checked, and the options are pushed into
 * the document-type rows. Cancel compares the current configuration with that snapshot, while Save
 * refuses to run with errors and asks for confirmation when components would be merged.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using UiPath.DocumentProcessing.Contracts.DataExtraction;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.IntelligentOCR.Activities.Common;
using UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureExtractors.ViewModels.Aliases;
using UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureExtractors.ViewModels.ModelConversion;
using UiPath.IntelligentOCR.Activities.Design.Properties;
using UiPath.IntelligentOCR.Activities.DataExtraction.TaxonomyMappings;
using UiPath.TorvaVio.Data.Taxonomy;
using UiPath.TorvaVio.TaxonomyManager.Storage.Local;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.WPF;
using UiPath.TorvaVio.WPF.Behaviors;
using UiPath.TorvaVio.WPF.Dialog;
using UiPath.TorvaVio.WPF.ViewModels;
using DocumentTaxonomy = UiPath.TorvaVio.Data.Taxonomy.DocumentTaxonomy;
using DocumentType = UiPath.TorvaVio.Data.Taxonomy.DocumentType;
using Field = UiPath.TorvaVio.Data.Taxonomy.Field;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureExtractors.ViewModels
{
    internal class ExtractionConfigViewModel : ViewModelBase, ICancelConfirmation
    {
        private readonly ApplicationCommandsFactory _applicationCommandsFactory;
        private readonly ImmutableArray<IExtractorProxy> _extractors;
        private readonly IDialogService _dialogService;
        /// <summary>
        /// Starts as the configuration passed in and is replaced at the end of Initialize with one
        /// rebuilt from this view model, so the dirty check compares like with like.
        /// </summary>
        private ExtractorTaxonomyConfiguration _existingConfiguration;
        private ImmutableArray<FieldMappingsRowViewModel> _gridLines;
        /// <summary>
        /// Null until Initialize completes, and passed as is to the model converter by
        /// GetConfiguration.
        /// </summary>
        private DocumentTaxonomy _documentTaxonomy;
        private readonly IAliasMapper _aliasMapper;

        public ExtractionConfigViewModel(
            IDialogService dialogService,
            ImmutableArray<IExtractorProxy> extractors,
            ExtractorTaxonomyConfiguration configuration,
            Action onSaveCallback,
            bool showConfidenceSetting = true,
            bool supportsDuplicatedAliases = false)
        {
            Check.NotNull(dialogService, nameof(dialogService));
            Check.NotEmpty(extractors, nameof(extractors));
            Check.NotNull(configuration, nameof(configuration));

            _dialogService = dialogService;
            _existingConfiguration = configuration;
            _extractors = extractors;
            _applicationCommandsFactory = new ApplicationCommandsFactory(dialogService);
            // Must exist before the header view models are created two lines below, because each
            // of them receives this same mapper instance.
            _aliasMapper = new AliasMapper(_existingConfiguration.ExtractorsAliases, supportsDuplicatedAliases);
            _aliasMapper.AliasChanged += AliasMapperAliasChanged;
            ExtractorIds = _extractors.Select(e => e.Id).ToImmutableArray();
            ExtractorHeaderViewModels = CreateColumnHeaderViewModels(_extractors, configuration.ExtractorMinimumConfidence, showConfidenceSetting);
            // Seeds the document-type options per extractor, and entries are overwritten by id
            // when a header requests capabilities.
            DocumentTypeCapabilitiesByExtractor = _existingConfiguration.DocumentTypeOptionsByExtractor;

            InitializeCommands(onSaveCallback);
        }

        public event EventHandler OnCancelConfirmed;

        public ImmutableArray<string> ExtractorIds { get; }

        public RelayCommand CancelCommand { get; private set; }

        public ActionContext CancelCommandActionContext { get; private set; }

        public RelayCommand SaveCommand { get; private set; }

        public ImmutableDictionary<string, ExtractionConfigHeaderViewModel> ExtractorHeaderViewModels { get; }

        public ImmutableArray<FieldMappingsRowViewModel> GridRows
        {
            get => _gridLines;
            private set
            {
                _gridLines = value;
                OnPropertyChanged(nameof(GridRows));
            }
        }

        internal Dictionary<string, TaxonomyOption[]> DocumentTypeCapabilitiesByExtractor { get; }

        /// <summary>
        /// The order matters: rows need the loaded taxonomy, and the snapshot is taken from the
        /// finished rows so that an untouched dialog is not reported as dirty.
        /// </summary>
        public async Task Initialize(IFileTaxonomyProvider fileTaxonomyProvider)
        {
            Check.NotNull(fileTaxonomyProvider, nameof(fileTaxonomyProvider));
            // The load cannot be cancelled from here.
            _documentTaxonomy = await fileTaxonomyProvider.LoadDocumentTaxonomyAsync(System.Threading.CancellationToken.None);

            GridRows = CreateGridRows(_existingConfiguration);

            ExtractorTaxonomyConfiguration updatedConfiguration = ExtractorConfigModelConverter.GetConfiguration(this, _documentTaxonomy);
            _existingConfiguration = updatedConfiguration;
        }

        public ExtractorTaxonomyConfiguration GetConfiguration()
        {
            return ExtractorConfigModelConverter.GetConfiguration(this, _documentTaxonomy);
        }

        /// <summary>
        /// Save is blocked if any grid row, through its own nested check, or any extractor header
        /// reports errors.
        /// </summary>
        private bool HasErrorsAtAnyLevel()
        {
            return GridRows.Any(row => row.HasErrorsAtAnyLevel()) || ExtractorHeaderViewModels.Any(pair => pair.Value.HasErrors);
        }

        private ImmutableDictionary<string, ExtractionConfigHeaderViewModel> CreateColumnHeaderViewModels(IEnumerable<IExtractorProxy> extractors, Dictionary<string, string> existingConfig, bool showConfidenceSetting = true)
        {
            var cols = ImmutableDictionary.CreateBuilder<string, ExtractionConfigHeaderViewModel>();

            foreach (IExtractorProxy extractor in extractors)
            {
                string extractorId = extractor.Id;
                // When the extractor has no stored confidence, TryGetValue leaves the value null
                // and the header receives null.
                existingConfig.TryGetValue(extractorId, out var existingConfidence);

                var extractorHeaderViewModel = new ExtractionConfigHeaderViewModel(extractor, existingConfidence, _aliasMapper, showConfidenceSetting);
                // Lets the header ask this view model to fetch capabilities for its extractor id.
                extractorHeaderViewModel.GetCapabilitiesRequestedEventHandler += ExtractionConfigHeaderViewModel_OnGetCapabilitiesRequestedEventHandler;

                // The builder's Add throws if two extractors share an id.
                cols.Add(extractorId, extractorHeaderViewModel);
            }

            return cols.ToImmutable();
        }

        /// <summary>
        /// The handler detaches itself while every header re-registers its alias, so any
        /// AliasChanged raised during RegisterAlias does not re-enter it, and it reattaches
        /// afterwards.
        /// </summary>
        private void AliasMapperAliasChanged(object sender, string e)
        {
            _aliasMapper.AliasChanged -= AliasMapperAliasChanged;
            foreach (KeyValuePair<string, ExtractionConfigHeaderViewModel> pair in ExtractorHeaderViewModels)
            {
                pair.Value.RegisterAlias();
            }

            _aliasMapper.AliasChanged += AliasMapperAliasChanged;
        }

        /// <summary>
        /// As an async void event handler, it catches everything and only traces it. This includes
        /// the exception Single throws when zero or several extractors have the id.
        /// </summary>
        private async void ExtractionConfigHeaderViewModel_OnGetCapabilitiesRequestedEventHandler(object sender, string extractorId)
        {
            try
            {
                IExtractorProxy extractor = _extractors.Single(e => e.Id == extractorId);
                ExtractorDocumentTypeCapabilities[] capabilities = await GetExtractorCapabilities(extractor);
                // Invalid results leave the existing options and rows untouched.
                if (!AreCapabilitiesValid(capabilities, extractor))
                {
                    return;
                }

                // Replaces this extractor's options completely, so options it reported earlier are
                // dropped.
                DocumentTypeCapabilitiesByExtractor[extractorId] = capabilities.
                                                                   Select(TaxonomyOption.FromExtractorDocumentTypeCapabilities).
                                                                   ToArray();

                // Only document-type rows take these options, and rows that have no cell for this
                // extractor are skipped.
                foreach (FieldMappingsRowViewModel configViewModel in GridRows.Where(row => row.IsDocumentTypeMapping))
                {
                    if (configViewModel.ExtractorConfig.TryGetValue(extractorId, out FieldConfigViewModel fieldConfigViewModel))
                    {
                        fieldConfigViewModel.SetOptions(DocumentTypeCapabilitiesByExtractor[extractorId]);
                    }
                }
            }
            catch (Exception e)
            {
                Trace.TraceError($"Error getting capabilities for {extractorId}. Exception: {e}");
            }
        }

        /// <summary>
        /// Always returns an array: a NotImplementedException or a null result becomes an empty
        /// array. Any other exception propagates to the handler's catch.
        /// </summary>
        private static async Task<ExtractorDocumentTypeCapabilities[]> GetExtractorCapabilities(IExtractorProxy extractor)
        {
            ExtractorDocumentTypeCapabilities[] capabilities = null;
            try
            {
                capabilities = await extractor.GetCapabilitiesAsync();
            }
            catch (NotImplementedException)
            {
                Trace.TraceWarning("'" + extractor.Name + "' does not implement GetCapabilities");
            }

            return capabilities ?? Array.Empty<ExtractorDocumentTypeCapabilities>();
        }

        private bool AreCapabilitiesValid(ExtractorDocumentTypeCapabilities[] capabilities,
                                          IExtractorProxy extractor)
        {
            // Empty results are rejected silently, and the user sees no message.
            if (capabilities == null || !capabilities.Any())
            {
                return false;
            }

            // Example: document type ids "a", "b", "a" give ["a"], and "a", "a", "b", "b" give
            // "a,b" in the message.
            List<string> repeatedDocTypeIds = capabilities.GroupBy(c => c.DocumentTypeId).
                                                           Where(g => g.Count() > 1).
                                                           Select(g => g.Key).ToList();
            if (repeatedDocTypeIds.Any())
            {
                var repeatedDocTypeIdsAsString = string.Join(",", repeatedDocTypeIds);
                _dialogService.ShowMessage(string.Format(UiPath_IntelligentOCR_Activities_Design.ConfigureExtractionWizard_DuplicateCapabilitiesError,
                                                extractor.Name,
                                                repeatedDocTypeIdsAsString));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Produces a flat list that is ordered but also nested. For a document type D with fields
        /// F1 (components C1 and C2) and F2, the order is D, F1, C1, C2, F2. The children of D are
        /// only F1 and F2, while the children of F1 are C1 and C2.
        /// </summary>
        private ImmutableArray<FieldMappingsRowViewModel> CreateGridRows(ExtractorTaxonomyConfiguration existingConfig)
        {
            ImmutableArray<FieldMappingsRowViewModel>.Builder gridLines = ImmutableArray.CreateBuilder<FieldMappingsRowViewModel>();

            foreach (DocumentType documentType in _documentTaxonomy.DocumentTypes)
            {
                ImmutableArray<FieldMappingsRowViewModel>.Builder documentTypeGridRowBuilder = ImmutableArray.CreateBuilder<FieldMappingsRowViewModel>();
                List<FieldMappingsRowViewModel> childRows = new List<FieldMappingsRowViewModel>();

                foreach (Field field in documentType.Fields)
                {
                    ImmutableArray<FieldMappingsRowViewModel> componentCells = GetComponentViewModels(documentType, field, existingConfig);
                    // Table fields map as Table, and other field types map as Field. Components
                    // always map as Field at nesting level 2.
                    IdMappingType mappingType = (field.Type == FieldType.Table) ? IdMappingType.Table : IdMappingType.Field;
                    FieldMappingsRowViewModel fieldGridRow = new FieldMappingsRowViewModel(documentType,
                                                                               field.FieldId,
                                                                               field.FieldName,
                                                                               ExtractorIds,
                                                                               existingConfig,
                                                                               nestingLevel: 1,
                                                                               mappingType,
                                                                               componentCells);
                    childRows.Add(fieldGridRow);
                    // Components follow their parent field directly, so the flat order matches the
                    // tree.
                    childRows.AddRange(componentCells);
                    documentTypeGridRowBuilder.Add(fieldGridRow);
                }

                var documentTypeGridRow = new FieldMappingsRowViewModel(documentType,
                                                               documentType.DocumentTypeId,
                                                               documentType.Name,
                                                               ExtractorIds,
                                                               existingConfig,
                                                               nestingLevel: 0,
                                                               IdMappingType.DocumentType,
                                                               documentTypeGridRowBuilder.ToImmutable());
                gridLines.Add(documentTypeGridRow);
                gridLines.AddRange(childRows);
            }

            return gridLines.ToImmutable();
        }

        private ImmutableArray<FieldMappingsRowViewModel> GetComponentViewModels(
            DocumentType documentType,
            Field field,
            ExtractorTaxonomyConfiguration existingConfig)
        {
            ImmutableArray<FieldMappingsRowViewModel>.Builder componentRows =
                ImmutableArray.CreateBuilder<FieldMappingsRowViewModel>(field.Components.Length);
            foreach (Field component in field.Components)
            {
                var componentViewModel = new FieldMappingsRowViewModel(documentType,
                    component.FieldId,
                    component.FieldName,
                    ExtractorIds,
                    existingConfig,
                    nestingLevel: 2,
                    IdMappingType.Field,
                    ImmutableArray<FieldMappingsRowViewModel>.Empty);
                componentRows.Add(componentViewModel);
            }

            return componentRows.MoveToImmutable();
        }

        private void OnCloseConfirmed()
        {
            OnCancelConfirmed?.Invoke(this, EventArgs.Empty);
        }

        private void InitializeCommands(Action onSaveCallback)
        {
            // The first delegate raises OnCancelConfirmed, and the second is a no-op.
            CancelCommandActionContext = new ActionContext(OnCloseConfirmed, () => { });

            CancelCommand = _applicationCommandsFactory.CreateDirtyCheckCommand(
                isDirty: () => !GetConfiguration().Equals(_existingConfiguration),
                UiPath_IntelligentOCR_Activities_Design.ConfigureWizard_ConfirmUnsavedChanges,
                UiPath_IntelligentOCR_Activities_Design.ConfigureExtractionWizard_ConfirmUnsavedChangesTitle);
            // Replaces a null callback with a no-op so the save path can invoke it without a null
            // check.
            onSaveCallback ??= () => { };
            SaveCommand = _applicationCommandsFactory.CreateErrorCheckingSaveCommand(
                errorCheck: HasErrorsAtAnyLevel,
                saveAction: () =>
                {
                    // The close notification fires before the caller's save callback.
                    var saveConfirmedAction = new Action(() =>
                    {
                        OnCloseConfirmed();
                        onSaveCallback.Invoke();
                    });

                    // When a component merge is found, saveConfirmedAction is handed to the yes/no
                    // dialog, so closing and saving depend on the user's answer. Without a merge
                    // it runs directly.
                    if (ExtractorConfigurationValidator.HasComponentMerge(GridRows, ExtractorIds, out var fields))
                    {
                        var msg = string.Format(UiPath_IntelligentOCR_Activities_Design.ConfigureExtractionWizard_ComponentMergeWarning,
                            string.Join(Environment.NewLine, fields.Select(f => " - " + f)));

                        _dialogService.ShowYesNo(UiPath_IntelligentOCR_Activities_Design.Warning, msg, saveConfirmedAction);
                    }
                    else
                    {
                        saveConfirmedAction();
                    }
                },
                UiPath_IntelligentOCR_Activities_Design.ConfigureWizard_CannotSaveWithErrors);
        }
    }
}
