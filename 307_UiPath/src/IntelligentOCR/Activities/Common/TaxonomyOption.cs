/*
 * Turns extractor capabilities into a tree of ids. A document type becomes the root option, each
 * of its fields becomes a child, and each field's components become children of that field,
 * recursing to any depth.
 */
using UiPath.DocumentProcessing.Contracts.DataExtraction;
using System.Linq;

namespace UiPath.IntelligentOCR.Activities.Common
{
    internal class TaxonomyOption
    {
        public TaxonomyOption(string fieldId, TaxonomyOption[] subOptions)
        {
            FieldId = fieldId;
            SubOptions = subOptions;
        }
        public string FieldId { get; }
        public TaxonomyOption[] SubOptions { get; }
        public static TaxonomyOption FromExtractorFieldCapability(ExtractorFieldCapability extractorFieldCapability)
        {
            // When Components is null, the null-conditional chain yields null, so a leaf has
            // SubOptions set to null rather than an empty array. Fields behaves the same way for
            // document types.
            return new TaxonomyOption(extractorFieldCapability.FieldId, extractorFieldCapability.Components
                                                                                               ?.Select(FromExtractorFieldCapability)
                                                                                               .ToArray());
        }
        
        public static TaxonomyOption FromExtractorDocumentTypeCapabilities(ExtractorDocumentTypeCapabilities extractorDocumentTypeCapabilities)
        {
            return new TaxonomyOption(extractorDocumentTypeCapabilities.DocumentTypeId, extractorDocumentTypeCapabilities.Fields
                                                                                                                          ?.Select(FromExtractorFieldCapability)
                                                                                                                          .ToArray());
        }
    }
}
