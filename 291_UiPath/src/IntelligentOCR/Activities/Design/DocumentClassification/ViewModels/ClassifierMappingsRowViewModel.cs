/*
 * Represents one grid row for one taxonomy document type. It holds one ClassifierConfigViewModel
 * per classifier id, keyed by that id. At construction each cell is filled from the existing
 * configuration's stored mapping and stored document type options. HasErrorsAtAnyLevel lets the
 * dialog block Save while any cell reports errors.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using UiPath.IntelligentOCR.Activities.DocumentClassification.TaxonomyMappings;
using UiPath.TorvaVio.Data.Taxonomy;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.WPF.ViewModels;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentClassification.ViewModels
{
    internal class ClassifierMappingsRowViewModel : ViewModelBase
    {
        private readonly ClassifierTaxonomyConfiguration _existingConfig;

        public ClassifierMappingsRowViewModel(
            DocumentType documentType, 
            string id, 
            string displayName, 
            IEnumerable<string> classifierIds,
            ClassifierTaxonomyConfiguration existingConfig)
        {
            Check.NotNull(documentType, nameof(documentType));
            Check.NotEmpty(id, nameof(id));
            Check.NotEmpty(classifierIds, nameof(classifierIds));
            Check.NotNull(existingConfig, nameof(existingConfig));

            _existingConfig = existingConfig;

            DocumentType = documentType;
            Id = id;
            DisplayName = displayName;

            InitializeClassifierConfig(classifierIds, existingConfig);
        }

        public DocumentType DocumentType { get; }

        public string Id { get; }

        public string DisplayName { get; }

        private ImmutableDictionary<string, ClassifierConfigViewModel> _classifierConfig;
        public ImmutableDictionary<string, ClassifierConfigViewModel> ClassifierConfig 
        {
            get => _classifierConfig;
            set
            {
                _classifierConfig = value;
                OnPropertyChanged(nameof(ClassifierConfig));
            }
        }

        /// <summary>
        /// True when any cell in this row has validation errors.
        /// </summary>
        public bool HasErrorsAtAnyLevel()
        {
            return ClassifierConfig.Any(pair => pair.Value.HasErrors);
        }

        /// <summary>
        /// Cells without a stored mapping keep their defaults: not mapped, with a null MappedId.
        /// The classifier's stored document types, when present, are applied after the mapping, so
        /// SetOptions restores and re-validates the mapped values under the dropdown mode.
        /// </summary>
        private void InitializeClassifierConfig(IEnumerable<string> classifiers, ClassifierTaxonomyConfiguration existingConfig)
        {
            var builder = ImmutableDictionary.CreateBuilder<string, ClassifierConfigViewModel>();
            foreach (var classifier in classifiers)
            {
                var documentMapping = existingConfig.GetDocumentTypeMappingOrDefault(classifier, DocumentType.DocumentTypeId);
                var viewModel = new ClassifierConfigViewModel(classifier);
                if (documentMapping != null)
                {
                    // IsIdMapped is set before MappedId. Each setter re-validates MappedId, and
                    // the last one checks the final pair of values.
                    viewModel.IsIdMapped = documentMapping.IsDocumentTypeIdMapped;
                    viewModel.MappedId = documentMapping.ClassifierDocumentTypeId;
                }
                if (existingConfig.DocumentTypesByPersistenceId.TryGetValue(classifier, out var options))
                {
                    viewModel.SetOptions(options);
                }
                // Uses the indexer, so a repeated classifier id replaces the earlier cell instead
                // of throwing.
                builder[classifier] = viewModel;
            }
            // Assigns the field directly, so no PropertyChanged is raised during construction.
            _classifierConfig = builder.ToImmutable();
        }
    }
}
