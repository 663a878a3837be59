/*
 * Extraction activity that reads a JSON configuration listing anchor-based field descriptors for
 * each document type, picks the entry whose DocumentTypeId matches the input document type, and
 * runs a shared anchor-based extractor over the DOM within the given document bounds. The
 * configuration and the DOM are required, and a missing value raises ArgumentException before any
 * extraction. A document type with no configuration entry gets an empty result instead of an
 * error. All work runs synchronously inside ExecuteAsync, and the completion callback only stores
 * the finished result in ExtractorResult.
 */
using System;
using System.Activities;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.DocumentProcessing.Contracts.DataExtraction;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.IntelligentOCR.Activities.DataExtraction.AnchorBased;
using UiPath.IntelligentOCR.Activities.DataExtraction.AnchorBased.Configuration;
using UiPath.IntelligentOCR.Activities.Properties;
using UiPath.TorvaVio.Data.StringSearch;

namespace UiPath.IntelligentOCR.Activities.DataExtraction
{
    [LocalizedDisplayName(nameof(UiPath_IntelligentOCR_Activities.AnchorBasedExtractorDisplayName))]
    [LocalizedDescription(nameof(UiPath_IntelligentOCR_Activities.AnchorBasedExtractorDescription))]
    internal class AnchorBasedExtractorInternal : ExtractorAsyncTaskActivity
    {
        [RequiredArgument]
        [LocalizedCategory(nameof(UiPath_IntelligentOCR_Activities.Input))]
        [LocalizedDisplayName(nameof(UiPath_IntelligentOCR_Activities.AnchorBased_ConfigurationDisplayName))]
        [LocalizedDescription(nameof(UiPath_IntelligentOCR_Activities.AnchorBased_ConfigurationDescription))]
        public InArgument<string> Configuration { get; set; }

        /// <summary>
        /// Built once per activity instance and reused on every execution. The const and static
        /// readonly values it uses are initialized before any instance exists, so it does not
        /// matter that they are declared below.
        /// </summary>
        private readonly AnchorBasedDocumentExtractor _anchorBasedDocumentExtractor =
            new AnchorBasedDocumentExtractor(new AnchorBasedService(MinOverlapPercentage, s_defaultStringSearchOptions));

        /// <summary>
        /// Passed to AnchorBasedService as its first constructor argument.
        /// </summary>
        private const double MinOverlapPercentage = 0.65;
        private static readonly StringSearchOptions s_defaultStringSearchOptions = new StringSearchOptions(30, 30, true);

        public override Task<ExtractorDocumentTypeCapabilities[]> GetCapabilities()
        {
            // This extractor reports no capabilities for any document type.
            return Task.FromResult(Array.Empty<ExtractorDocumentTypeCapabilities>());
        }

        protected internal override Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            var documentType       = ExtractorDocumentType.Get(context);
            var dom                = GetDom(context);
            var documentBounds     = DocumentBounds.Get(context);
            var documentConfig     = GetConfiguration(context);
            // Matching ignores case, and only the first matching entry is used; later entries with
            // the same id are ignored.
            var typeConfig         = documentConfig.FirstOrDefault(c => string.Equals(c.DocumentTypeId, documentType?.DocumentTypeId, StringComparison.OrdinalIgnoreCase));
            var fieldsConfig       = typeConfig?.FieldDescriptors.ToArray();
            // A document type without a configuration entry yields zero data points rather than an
            // exception.
            var result             = fieldsConfig is not null
                                     ? _anchorBasedDocumentExtractor.ExtractFromDocument(documentType.Fields, fieldsConfig, dom, documentBounds)
                                     : new ExtractorResult {DataPoints = Array.Empty<ResultsDataPoint>()};
            
            // The result is already computed at this point; the callback only assigns it to the
            // output argument.
            return Task.FromResult<Action<AsyncCodeActivityContext>>(endContext => ExtractorResult.Set(endContext, result));
        }

        private AnchorBasedDocumentTypeConfiguration[] GetConfiguration(AsyncCodeActivityContext context)
        {
            var config = Configuration.Get(context);
            
            if (string.IsNullOrEmpty(config))
            {
                // The exception message is the configuration argument's own display name text.
                throw new ArgumentException(string.Format(UiPath_IntelligentOCR_Activities.AnchorBased_ConfigurationDisplayName));
            }
            
            try
            {
                // The first attempt parses the text as a plain JSON array.
                return JsonConvert.DeserializeObject<AnchorBasedDocumentTypeConfiguration[]>(config);
            }
            catch
            {
                try
                {
                    // The fallback accepts JSON wrapped in quotes with doubled inner quotes. For
                    // example, "[{""a"":1}]" becomes [{"a":1}]. Trim removes every leading and
                    // trailing quote character.
                    config = config.Trim('"').Replace("\"\"", "\"");
                    return JsonConvert.DeserializeObject<AnchorBasedDocumentTypeConfiguration[]>(config);
                }
                catch (Exception e)
                {
                    // Only the exception from the second attempt is traced; the first parse error
                    // is discarded.
                    Trace.TraceError(e.ToString());
                    throw new ArgumentException(UiPath_IntelligentOCR_Activities.AnchorBased_TheConfigurationIsCorrupt);
                }
            }
        }

        private Document GetDom(ActivityContext context)
        {
            // A null DOM is rejected here, so later code can rely on having a document.
            return DocumentObjectModel.Get(context) 
                ?? throw new ArgumentException(UiPath_IntelligentOCR_Activities.MissingDomException);
        }
    }
}
