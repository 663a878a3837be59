/*
 * Represents one row of the extractor field-mapping grid: a document type, a table or a field.
 * Each row holds a FieldConfigViewModel for every extractor id, and its child rows form a tree.
 * Children must be built first, because a row's per-extractor config is created from its
 * children's configs for the same extractor. For document-type and table rows, the code keeps a
 * tri-state "toggle all" checkbox for each extractor. It is recomputed whenever a descendant's
 * mapping toggle bubbles up through ChildNodeMappingToggledByUser. When the user clicks it, the
 * chosen value is pushed down to every descendant.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using UiPath.IntelligentOCR.Activities.DataExtraction.TaxonomyMappings;
using UiPath.TorvaVio.Data.Taxonomy;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.WPF;
using UiPath.TorvaVio.WPF.Behaviors;
using UiPath.TorvaVio.WPF.ViewModels;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureExtractors.ViewModels
{
    internal class FieldMappingsRowViewModel : ViewModelBase, ICollapsible
    {
        /// <summary>
        /// Keyed by extractor id. Child rows are indexed with the same ids, so every row in one
        /// tree must be built with the same extractor set, or the indexers throw
        /// KeyNotFoundException.
        /// </summary>
        private ImmutableDictionary<string, FieldConfigViewModel> _extractorConfig;

        private readonly IdMappingType _idMappingType;
        private readonly ImmutableArray<FieldMappingsRowViewModel> _children;
        private IReadOnlyList<ICollapsible> _collapsibleChildren;

        public FieldMappingsRowViewModel(DocumentType documentType, string id, string displayName,
                                         ImmutableArray<string> extractorIds,
                                         ExtractorTaxonomyConfiguration existingConfig,
                                         int nestingLevel, IdMappingType mappingType,
                                         ImmutableArray<FieldMappingsRowViewModel> children)
        {
            Check.NotNull(documentType, nameof(documentType));
            Check.NotEmpty(id, nameof(id));
            Check.NotEmpty(extractorIds, nameof(extractorIds));
            Check.NotNull(existingConfig, nameof(existingConfig));

            DocumentType = documentType;
            Id = id;
            DisplayName = displayName;
            NestingLevel = nestingLevel;
            // The command only raises OnExpandCollapse; the actual expanding and collapsing is
            // left to subscribers.
            ExpandCollapseCommand = new RelayCommand(_ => OnExpandCollapse?.Invoke(this, System.EventArgs.Empty));

            _idMappingType = mappingType;
            _children = children;
            // The same children, exposed as ICollapsible for the expand and collapse support.
            _collapsibleChildren = children.As<ICollapsible>().ToImmutableArray();

            // The order is required: the configs must exist before InitializeCheckboxStates
            // indexes them. No outside handler can be attached yet, so the events raised during
            // construction stay inside this row.
            InitializeExtractorConfig(extractorIds, existingConfig);
            InitializeCheckboxStates(extractorIds);
            SubscribeToChildToggles(Children);
        }

        public event System.EventHandler<FieldMappingsChangedArgs> ChildNodeMappingToggledByUser;
        public event System.EventHandler<System.EventArgs> OnExpandCollapse;

        public DocumentType DocumentType { get; }
        public string Id { get; }
        public string DisplayName { get; }
        public int NestingLevel { get; }

        public IReadOnlyList<ICollapsible> CollapsibleChildren
        {
            get { return _collapsibleChildren; }
            private set
            {
                _collapsibleChildren = value;
                OnPropertyChanged(nameof(CollapsibleChildren));
            }
        }

        public IReadOnlyList<FieldMappingsRowViewModel> Children => _children;


        public RelayCommand ExpandCollapseCommand { get; }
        public bool IsDocumentTypeMapping => _idMappingType == IdMappingType.DocumentType;
        public bool IsTableMapping => _idMappingType == IdMappingType.Table;

        public ImmutableDictionary<string, FieldConfigViewModel> ExtractorConfig
        {
            get { return _extractorConfig; }
            set
            {
                _extractorConfig = value;
                OnPropertyChanged(nameof(ExtractorConfig));
            }
        }

        /// <summary>
        /// Looks only at direct children, which for a table row are its columns.
        /// </summary>
        public bool HasAnyMappedChildren(string extractorId)
        {
            return _children.Any(childRow => childRow.ExtractorConfig[extractorId].IsIdMapped);
        }

        /// <summary>
        /// Looks only at this row's own per-extractor configs.
        /// </summary>
        public bool HasErrorsAtAnyLevel()
        {
            return ExtractorConfig.Any(pair => pair.Value.HasErrors);
        }

        private void InitializeExtractorConfig(ImmutableArray<string> extractors,
                                               ExtractorTaxonomyConfiguration existingConfig)
        {
            var extractorConfigBuilder = ImmutableDictionary.CreateBuilder<string, FieldConfigViewModel>();
            foreach (string extractor in extractors)
            {
                // The children's configs for this extractor are handed to the new config, which is
                // why the children have to be initialized first.
                ImmutableArray<FieldConfigViewModel> fieldsOfChildRows =
                    _children.Select(row => row.ExtractorConfig[extractor]).ToImmutableArray();

                if (IsDocumentTypeMapping)
                {
                    // A document-type row takes only its mapped id, and its options when there are
                    // any, from the existing configuration; IsIdMapped is not set here.
                    ExtractorDocumentTypeMapping existingMapping =
                        existingConfig.GetDocumentTypeMappingOrDefault(extractor, DocumentType.DocumentTypeId);

                    var extractorFieldConfig = new FieldConfigViewModel(extractor, fieldsOfChildRows, _idMappingType);
                    if (existingMapping != null)
                        extractorFieldConfig.MappedId = existingMapping.ExtractorDocumentTypeId;

                    if (existingConfig.DocumentTypeOptionsByExtractor.TryGetValue(extractor, out var options))
                        extractorFieldConfig.SetOptions(options);

                    extractorConfigBuilder[extractor] = extractorFieldConfig;
                }
                else
                {
                    ExtractorTaxonomyFieldMapping existingFieldMapping =
                        existingConfig.GetFieldMappingOrDefault(extractor, DocumentType.DocumentTypeId, Id);

                    // A field or table row with a saved mapping restores ShouldExtract and the
                    // mapped id; without one it starts unmapped with a null id.
                    extractorConfigBuilder[extractor] = existingFieldMapping != null
                                                            ? new FieldConfigViewModel(extractor, fieldsOfChildRows,
                                                                                       _idMappingType)
                                                              {
                                                                  IsIdMapped = existingFieldMapping.ShouldExtract,
                                                                  MappedId = existingFieldMapping.ExtractorTaxonomyFieldId
                                                              }
                                                            : new FieldConfigViewModel(extractor, fieldsOfChildRows,
                                                                                       _idMappingType)
                                                              {
                                                                  IsIdMapped = false,
                                                                  MappedId = null
                                                              };
                }

                // Every row listens to its own configs for child toggles; only document-type and
                // table rows also handle the toggle-all request.
                extractorConfigBuilder[extractor].ChildMappingToggledByUser += OnChildNodeMappingToggledByUser;
                if (IsDocumentTypeMapping || IsTableMapping)
                {
                    extractorConfigBuilder[extractor].ToggleAllNodeMappingToggledByUser +=
                        OnToggleAllMappingToggledByUser;
                }
            }

            _extractorConfig = extractorConfigBuilder.ToImmutable();
        }

        private void InitializeCheckboxStates(ImmutableArray<string> extractors)
        {
            foreach (string extractor in extractors)
            {
                // Computes the starting toggle-all state for each extractor, using the same
                // handler the live toggles go through.
                OnChildNodeMappingToggledByUser(this, new FieldMappingsChangedArgs(extractor));
            }
        }

        private void OnChildNodeMappingToggledByUser(object sender, FieldMappingsChangedArgs e)
        {
            if (IsDocumentTypeMapping || IsTableMapping)
            {
                // Worked example: leaves A mapped and B mapped give true; A mapped and B unmapped
                // give null, shown as the indeterminate state. With no leaf at all, the value
                // stays false.
                bool? shouldToggleAllCheckboxesBeChecked = false;
                // The reference value comes from the first leaf. For a table child that is the
                // table's first column; tables with no columns are skipped.
                var checkRow = _children.SelectMany(child => child.IsTableMapping
                                                                 ? child.Children
                                                                 : (IEnumerable<FieldMappingsRowViewModel>)new[] { child })
                                        .FirstOrDefault();
                if (checkRow != null)
                    shouldToggleAllCheckboxesBeChecked = checkRow.ExtractorConfig[e.ExtractorId].IsIdMapped;

                foreach (FieldMappingsRowViewModel childRow in _children)
                {
                    // A table child is judged by its columns, not by the table row itself; the
                    // break at 340 leaves only the column loop.
                    if (childRow.IsTableMapping)
                    {
                        foreach (FieldMappingsRowViewModel tableChildRow in childRow.Children)
                        {
                            if (tableChildRow.ExtractorConfig[e.ExtractorId].IsIdMapped !=
                                shouldToggleAllCheckboxesBeChecked)
                            {
                                shouldToggleAllCheckboxesBeChecked = null;
                                break;
                            }
                        }
                    }
                    else
                    {
                        if (childRow.ExtractorConfig[e.ExtractorId].IsIdMapped !=
                            shouldToggleAllCheckboxesBeChecked)
                        {
                            shouldToggleAllCheckboxesBeChecked = null;
                            break;
                        }
                    }
                }

                // Only the toggle-all display state is set here; the children's own checkboxes are
                // left as they are.
                _extractorConfig[e.ExtractorId].SetToggleAllCheckboxesValue(shouldToggleAllCheckboxesBeChecked);
            }


            // Re-raised for every row type, so each ancestor can recompute its own toggle-all
            // state.
            ChildNodeMappingToggledByUser?.Invoke(this, e);
        }

        /// <summary>
        /// Subscribes to every descendant, not only to direct children. A deep toggle therefore
        /// reaches this row once directly and once more through each intermediate row's re-raise.
        /// Each run recomputes the same result.
        /// </summary>
        private void SubscribeToChildToggles(IReadOnlyList<FieldMappingsRowViewModel> children)
        {
            foreach (FieldMappingsRowViewModel child in children)
            {
                // The child is passed on as the sender in place of the original one.
                child.ChildNodeMappingToggledByUser += (sender, args) =>
                                                       {
                                                           OnChildNodeMappingToggledByUser(child, args);
                                                       };

                if (child.Children.Any())
                {
                    SubscribeToChildToggles(child.Children);
                }
            }
        }


        private void OnToggleAllMappingToggledByUser(object sender, ToggleAllMappingsChangedArgs args)
        {
            // Pushes the value the user asked for into every descendant, table columns included.
            ToggleChildren(args.ExtractorId, _children, args.RequestedValue);
        }

        /// <summary>
        /// Recurses depth-first, setting each row's checkbox for the one extractor before moving on
        /// to that row's children.
        /// </summary>
        private static void ToggleChildren(string extractorId, IReadOnlyList<FieldMappingsRowViewModel> children,
                                           bool newValue)
        {
            foreach (FieldMappingsRowViewModel child in children)
            {
                child.ExtractorConfig[extractorId].SetMappedCheckboxValue(newValue);
                if (child.Children.Any())
                {
                    ToggleChildren(extractorId, child.Children, newValue);
                }
            }
        }
    }
}
