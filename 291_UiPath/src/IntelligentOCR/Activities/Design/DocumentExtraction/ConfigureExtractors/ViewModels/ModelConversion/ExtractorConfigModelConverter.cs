/*
 * Turns the extraction view model back into an ExtractorTaxonomyConfiguration.
 * CreateEmptyConfiguration first makes an empty document-type mapping for each chosen extractor
 * and each taxonomy document type. It also copies the document-type options of the chosen
 * extractors, and each header's minimum confidence and non-blank alias. GetConfiguration then
 * walks the grid rows and fills in, for each extractor, either the document type's mapped id or a
 * field mapping.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using UiPath.IntelligentOCR.Activities.Common;
using UiPath.IntelligentOCR.Activities.DataExtraction.TaxonomyMappings;
using UiPath.IntelligentOCR.Activities.Design.Utils;
using UiPath.TorvaVio.Data.Taxonomy;
using UiPath.TorvaVio.Utils;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureExtractors.ViewModels.ModelConversion
{
    internal class ExtractorConfigModelConverter
    {
        public static ExtractorTaxonomyConfiguration GetConfiguration(
            ExtractionConfigViewModel viewModel, DocumentTaxonomy taxonomy)
        {
            Check.NotNull(viewModel, nameof(viewModel));
            Check.NotNull(taxonomy, nameof(taxonomy));
            ExtractorTaxonomyConfiguration newConfiguration = CreateEmptyConfiguration(viewModel, taxonomy);
            // Each row is written once for every extractor, using that row's config for the
            // extractor.
            foreach (FieldMappingsRowViewModel row in viewModel.GridRows)
            {
                string documentTypeId = row.DocumentType.DocumentTypeId;

                foreach (string extractorId in viewModel.ExtractorIds)
                {
                    string fieldId = row.Id;
                    FieldConfigViewModel fieldConfiguration = row.ExtractorConfig[extractorId];
                    // The lookups rely on the skeleton built above. A row whose document type is
                    // not in the taxonomy, or an extractor id missing from ExtractorIds, makes the
                    // dictionary indexer throw.
                    ExtractorDocumentTypeMapping mapping =
                        newConfiguration.TaxonomyMappings[extractorId].DocumentTypeMappings[documentTypeId];
                    if (row.IsDocumentTypeMapping)
                    {
                        // A document-type row sets only the extractor's id for the type and adds
                        // no field mapping.
                        mapping.ExtractorDocumentTypeId = fieldConfiguration.MappedId;
                    }
                    else
                    {
                        // The row id is used both as the dictionary key and as the original field
                        // id; assigning through the indexer means a repeated id replaces the
                        // earlier entry.
                        mapping.FieldMappings[fieldId] =
                            new ExtractorTaxonomyFieldMapping
                            {
                                OriginalTaxonomyFieldId = fieldId,
                                ExtractorTaxonomyFieldId = fieldConfiguration.MappedId,
                                ShouldExtract = fieldConfiguration.IsIdMapped
                            };
                    }
                }
            }

            return newConfiguration;
        }

        private static ExtractorTaxonomyConfiguration CreateEmptyConfiguration(ExtractionConfigViewModel viewModel,
                                                                               DocumentTaxonomy taxonomy)
        {
            var configuration = new ExtractorTaxonomyConfiguration
                                {
                                    TaxonomyMappings = new Dictionary<string, ExtractorTaxonomyMapping>(),
                                    DocumentTypeOptionsByExtractor = viewModel.DocumentTypeCapabilitiesByExtractor
                                                                              ?.Where(capabilitiesByExtractor =>
                                                                                          viewModel.ExtractorIds
                                                                                              .Contains(capabilitiesByExtractor
                                                                                                           .Key))
                                                                              .ToDictionary(x => x.Key, x=> x.Value)
                                };

            foreach (string extractorId in viewModel.ExtractorIds)
            {
                var extractorMapping = new ExtractorTaxonomyMapping
                {
                    DocumentTypeMappings =
                        new Dictionary<string, ExtractorDocumentTypeMapping>()
                };
                // Add throws if ExtractorIds contains the same id twice.
                configuration.TaxonomyMappings.Add(extractorId, extractorMapping);
                foreach (DocumentType documentType in taxonomy.DocumentTypes)
                {
                    extractorMapping.DocumentTypeMappings[documentType.DocumentTypeId] =
                        new ExtractorDocumentTypeMapping
                        {
                            FieldMappings =
                                new Dictionary<string, ExtractorTaxonomyFieldMapping>()
                        };
                }
            }

            // Goes over the header view models rather than ExtractorIds. It relies on
            // ExtractorMinimumConfidence and ExtractorsAliases being non-null on a new
            // configuration.
            foreach (var pair in viewModel.ExtractorHeaderViewModels)
            {
                string extractorId = pair.Key;
                ExtractionConfigHeaderViewModel headerViewModel = pair.Value;

                // Parsed first, then written with the invariant culture, so the stored text does
                // not depend on the UI culture's number format.
                string minimumConfidence = ParsingUtils.ParseMinimumConfidence(headerViewModel.MinimumConfidence)
                                                       .ToString(System.Globalization.CultureInfo.InvariantCulture);
                configuration.ExtractorMinimumConfidence.Add(extractorId, minimumConfidence);

                // Blank or whitespace-only aliases are left out of the configuration entirely.
                if (!string.IsNullOrWhiteSpace(headerViewModel.Alias))
                {
                    configuration.ExtractorsAliases.Add(extractorId, headerViewModel.Alias);
                }
            }

            return configuration;
        }
    }
}
