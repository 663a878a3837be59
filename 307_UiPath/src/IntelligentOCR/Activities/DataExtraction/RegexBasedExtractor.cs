/*
 * Extracts field values with regular expressions configured per document type, inside a data
 * extraction scope. At design time, CacheMetadata parses a literal JSON Configuration and warns
 * when it is empty or when a table field has no column configurations; it uses the taxonomy file
 * to name the document type and field in that warning. At run time, ExecuteAsync parses the
 * configuration again, picks the entry for the incoming document type, and passes its field
 * configurations, the DOM, text, bounds, timeout and alignment flag to RegexExtractorCore.Extract.
 * The work runs synchronously and is returned as an already completed task whose continuation sets
 * ExtractorResult.
 */
using System;
using System.Activities;
using System.Diagnostics;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.DocumentProcessing.Contracts.DataExtraction;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.IntelligentOCR.Activities.Constraints;
using UiPath.IntelligentOCR.Activities.DataExtraction.Regex;
using UiPath.IntelligentOCR.Activities.DataExtraction.Regex.Configuration;
using UiPath.IntelligentOCR.Activities.Properties;
using UiPath.IntelligentOCR.Activities.Utils;
using UiPath.TorvaVio.TaxonomyManager.Storage.Local;
using UiPath.TorvaVio.Utils;

namespace UiPath.IntelligentOCR.Activities.DataExtraction
{
    [LocalizedDisplayName(nameof(Resources.RegexExtractorDisplayName))]
    [LocalizedDescription(nameof(Resources.RegexExtractorDescription))]
    public class RegexBasedExtractor : ExtractorAsyncTaskActivity
    {
        /// <summary>
        /// Source of the cached taxonomy, used only to turn ids into display names for design-time
        /// warnings.
        /// </summary>
        private readonly IFileTaxonomyProvider _fileTaxonomyProvider;

        [RequiredArgument]
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.RegexExtractor_ConfigurationDisplayName))]
        [LocalizedDescription(nameof(Resources.RegexExtractor_ConfigurationDescription))]
        public InArgument<string> Configuration { get; set; }

        [RequiredArgument]
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.RegexExtractor_TimeoutInMillisecondsDisplayName))]
        [LocalizedDescription(nameof(Resources.RegexExtractor_TimeoutInMillisecondsDescription))]
        public InArgument<int> Timeout { get; set; }

        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.RegexExtractor_UseVisualAlignmentDisplayName))]
        [LocalizedDescription(nameof(Resources.RegexExtractor_UseVisualAlignmentDescription))]
        public InArgument<bool> UseVisualAlignment { get; set; }

        /// <summary>
        /// Enforces the parent constraint and reads the taxonomy file from a path resolved against
        /// the current working directory.
        /// </summary>
        public RegexBasedExtractor()
            : this(true, new FileTaxonomyProvider(Path.GetFullPath("DocumentProcessing\\taxonomy.json")))
        {
        }

        /// <summary>
        /// Lets callers skip the parent constraint and inject a taxonomy provider; a null provider
        /// is rejected before any default is set.
        /// </summary>
        internal RegexBasedExtractor(bool enforceParentCheckingConstraints, IFileTaxonomyProvider fileTaxonomyProvider)
        {
            Check.NotNull(fileTaxonomyProvider, nameof(fileTaxonomyProvider));

            _fileTaxonomyProvider = fileTaxonomyProvider;

            // Defaults are an empty configuration array, a 2000 ms timeout and no visual
            // alignment.
            Configuration = new InArgument<string>("[]");
            Timeout = 2000;
            UseVisualAlignment = false;

            if (enforceParentCheckingConstraints)
                Constraints.Add(ParentConstraint.CheckThatParentsAreOfType<RegexBasedExtractor>(new[] { typeof(DataExtractionScope) }, string.Format(CultureInfo.CurrentCulture, Resources.ValidateParentError, Resources.DataExtractionScopeDisplayName)));
        }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // Registers every argument property found by reflection so the runtime binds all of
            // them.
            metadata.SetArgumentsCollection(metadata.GetArgumentsWithReflection());

            (string configuration, bool isDynamic) = ParameterParsing.GetStringArgumentValue(Configuration);

            // A configuration given as an expression is known only at run time, so the design-time
            // checks stop here.
            if (isDynamic)
                return;

            try
            {
                // A JSON null deserializes to null and then fails on Length, which lands in the
                // catch below as a corrupt configuration.
                var configurationModel = JsonConvert.DeserializeObject<DocumentTypeExpressionConfiguration[]>(configuration);

                // An empty array is only a warning; at run time it yields an empty result for
                // every document type.
                if (configurationModel.Length == 0)
                    metadata.AddValidationError(new System.Activities.Validation.ValidationError(Resources.RegexExtractor_MissingConfiguration, true));

                var firstById = GetFirstEmptyTableConfigurationId(configurationModel);

                // Both ids must be present, because the default (null, null) means that every
                // table field has column configurations.
                if (firstById.Item1 != null && firstById.Item2 != null)
                {
                    var fromTaxonomy = GetFieldNameFromTaxonomy(firstById.Item1, firstById.Item2);

                    // The warning is raised only when the taxonomy knows both the document type
                    // and the field; unknown ids produce no warning.
                    if (fromTaxonomy.Item1 != null && fromTaxonomy.Item2 != null)
                    {
                        string error = string.Format(Resources.RegexExtractor_MissingTableConfiguration, fromTaxonomy.Item2, fromTaxonomy.Item1);

                        metadata.AddValidationError(new System.Activities.Validation.ValidationError(error, true));
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure, from malformed JSON to duplicate field ids in the taxonomy, becomes
                // a blocking error rather than a warning.
                Trace.TraceError($"Error validating Regex Extractor configuration {exception}");
                metadata.AddValidationError(string.Format(Resources.RegexExtractor_TheConfigurationIsCorrupt, Resources.RegexExtractor_ConfigurationDisplayName));
            }
        }

        protected internal override Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            ExtractorDocumentType capabilities = ExtractorDocumentType.Get(context);
            string documentTypeId = capabilities.DocumentTypeId;

            string documentText = DocumentText.Get(context);

            Document dom = GetDom(context);

            DocumentTypeExpressionConfiguration[] configuration = GetConfiguration(context);

            ResultsDocumentBounds documentBounds = DocumentBounds.Get(context);

            int timeout = Timeout.Get(context);
            bool useVisualAlignment = UseVisualAlignment.Get(context);

            // When several entries share a document type id, the first one wins; ids are compared
            // case-insensitively under the invariant culture.
            var documentTypeConfiguration = configuration.FirstOrDefault(c => string.Equals(c.DocumentTypeId, documentTypeId, StringComparison.InvariantCultureIgnoreCase));

            // A missing configuration for this document type is not an error: the activity returns
            // an empty set of data points.
            if (documentTypeConfiguration == null)
                return Task.FromResult((Action<AsyncCodeActivityContext>)(endContext => ExtractorResult.Set(endContext, new ExtractorResult { DataPoints = Array.Empty<ResultsDataPoint>() })));

            var result = RegexExtractorCore.Extract(capabilities.Fields, documentTypeConfiguration.FieldConfiguration.ToArray(), useVisualAlignment, dom, documentText, documentBounds, timeout);

            return Task.FromResult(new Action<AsyncCodeActivityContext>(endContext => ExtractorResult.Set(endContext, result)));
        }

        private DocumentTypeExpressionConfiguration[] GetConfiguration(AsyncCodeActivityContext context)
        {
            string configuration = Configuration.Get(context);

            // A null or empty configuration is rejected, with the configuration display name as
            // the message.
            if (string.IsNullOrEmpty(configuration))
                throw new ArgumentException(string.Format(Resources.RegexExtractor_ConfigurationDisplayName));

            try
            {
                try
                {
                    return JsonConvert.DeserializeObject<DocumentTypeExpressionConfiguration[]>(configuration);
                }
                catch
                {
                    // The second attempt handles text stored as a quoted string with doubled
                    // quotes. For example, "[{""A"":1}]" becomes [{"A":1}], and a wrapped "[]"
                    // becomes [].
                    configuration = configuration.Trim('"').Replace("\"\"", "\"");

                    return JsonConvert.DeserializeObject<DocumentTypeExpressionConfiguration[]>(configuration);
                }
            }
            catch (Exception e)
            {
                // The parser's details go only to the trace; callers get the generic
                // corrupt-configuration error.
                Trace.TraceError(e.ToString());
                throw new ArgumentException(Resources.RegexExtractor_TheConfigurationIsCorrupt);
            }
        }

        /// <summary>
        /// Reports no capabilities; the fields come from the ExtractorDocumentType argument.
        /// </summary>
        public override Task<ExtractorDocumentTypeCapabilities[]> GetCapabilities()
        {
            return Task.FromResult(Array.Empty<ExtractorDocumentTypeCapabilities>());
        }

        private Document GetDom(ActivityContext context)
        {
            Document dom = DocumentObjectModel.Get(context);

            return dom ?? throw new ArgumentException(Resources.MissingDomException);
        }

        private (string, string) GetFieldNameFromTaxonomy(string documentTypeId, string tableFieldId)
        {
            // SingleOrDefault throws when two taxonomy fields share an id ignoring case; inside
            // CacheMetadata that surfaces as the corrupt-configuration error.
            var documentType = _fileTaxonomyProvider.GetCachedTaxonomy().FindDocumentType(documentTypeId);
            var fieldName = documentType?.Fields.SingleOrDefault(f => string.Equals(f.FieldId, tableFieldId, StringComparison.OrdinalIgnoreCase))?.FieldName;

            // Either element is null when the document type or the field is not found.
            return (documentType?.Name, fieldName);
        }

        private static (string, string) GetFirstEmptyTableConfigurationId(DocumentTypeExpressionConfiguration[] documentTypeConfigurations)
        {
            // The as cast turns non-table field configurations into null, which the next filter
            // removes, leaving only table fields that have no column configurations.
            var configurationsWithoutColumnConfiguration = documentTypeConfigurations.SelectMany(dtc =>
                dtc.FieldConfiguration.Select(fc => (dtc.DocumentTypeId, fc as TableFieldExpressionConfiguration))
                .Where(tc => tc.Item2 != null)
                .Where(tc => !tc.Item2.ColumnConfigurations.Any())
                .Select(tc => (tc.DocumentTypeId, tc.Item2.FieldId)));

            //we return only the first one & in theory 2 table fields can have the same id
            var firstByFieldId = configurationsWithoutColumnConfiguration.FirstOrDefault();

            // When nothing matches, FirstOrDefault yields the default tuple (null, null).
            return firstByFieldId;
        }
    }
}
