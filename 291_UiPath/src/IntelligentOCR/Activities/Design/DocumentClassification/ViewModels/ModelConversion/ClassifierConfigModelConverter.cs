/*
 * Turns the mapping grid's state into a ClassifierTaxonomyConfiguration in two passes. The first
 * builds a skeleton: one empty mapping for each classifier id and taxonomy document type, the
 * cached capabilities limited to the current classifiers, and each header's parsed minimum
 * confidence. The second fills each mapping from the matching grid cell. The same conversion
 * produces the saved result and both sides of the Cancel dirty check.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UiPath.IntelligentOCR.Activities.DocumentClassification.TaxonomyMappings;
using UiPath.IntelligentOCR.Activities.Design.Utils;
using UiPath.TorvaVio.Data.Taxonomy;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentClassification.ViewModels.ModelConversion
{
    internal class ClassifierConfigModelConverter
    {
        public static ClassifierTaxonomyConfiguration GetConfiguration(ClassificationConfigViewModel viewModel, DocumentTaxonomy taxonomy)
        {
            var configuration = CreateEmptyConfiguration(viewModel, taxonomy);

            foreach (var row in viewModel.GridRows)
            {
                var documentTypeId = row.DocumentType.DocumentTypeId;

                foreach (var classifierId in viewModel.ClassifierIds)
                {
                    // Every row was built from the same ClassifierIds, so this lookup finds a
                    // cell.
                    var config = row.ClassifierConfig[classifierId];

                    // The skeleton already holds this key pair, provided the rows came from the
                    // same taxonomy passed in here. The view model passes the taxonomy it built
                    // the rows from.
                    var classifierDocTypeMapping = configuration.TaxonomyMappings[classifierId].DocumentTypeMappings[documentTypeId];
                    classifierDocTypeMapping.IsDocumentTypeIdMapped = config.IsIdMapped;
                    classifierDocTypeMapping.ClassifierDocumentTypeId = config.MappedId;
                    classifierDocTypeMapping.OriginalDocumentTypeId = documentTypeId;
                }
            }

            return configuration;
        }

        private static ClassifierTaxonomyConfiguration CreateEmptyConfiguration(ClassificationConfigViewModel viewModel, DocumentTaxonomy taxonomy)
        {
            // Filtering drops capability entries for classifiers that are no longer in the list. A
            // null capability dictionary leaves DocumentTypesByPersistenceId null.
            var configuration = new ClassifierTaxonomyConfiguration
            {
                TaxonomyMappings = new Dictionary<string, ClassifierTaxonomyMapping>(),

                DocumentTypesByPersistenceId = viewModel.DocumentTypeCapabilitiesByClassifier
                    ?.Where(capabilitiesByExtractor => viewModel.ClassifierIds.Contains(capabilitiesByExtractor.Key))
                    .ToDictionary(x => x.Key, x => x.Value)
            };

            foreach (var classifierId in viewModel.ClassifierIds)
            {
                var mapping = new ClassifierTaxonomyMapping()
                {
                    DocumentTypeMappings = new Dictionary<string, ClassifierDocumentTypeMapping>()
                };

                // Add throws if ClassifierIds repeats an id.
                configuration.TaxonomyMappings.Add(classifierId, mapping);

                foreach (var dt in taxonomy.DocumentTypes)
                {
                    // Uses the indexer, so a repeated document type id keeps a single mapping.
                    mapping.DocumentTypeMappings[dt.DocumentTypeId] = new ClassifierDocumentTypeMapping();
                }
            }

            foreach (var confidencesByClassifier in viewModel.ClassifierHeaderViewModels)
            {
                var classifierId = confidencesByClassifier.Key;
                // Parses the header text and writes it back with the invariant culture, so the
                // stored string does not depend on the UI culture of the machine that saved it.
                var minConfidence = ParsingUtils.ParseMinimumConfidence(confidencesByClassifier.Value.MinimumConfidence).ToString(CultureInfo.InvariantCulture);

                configuration.ClassifierMinimumConfidence.Add(classifierId, minConfidence);
            }


            return configuration;
        }
    }
}
