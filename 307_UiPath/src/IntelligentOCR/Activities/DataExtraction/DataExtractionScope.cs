/*
 * Runs a set of child extractor activities over one document and merges their outputs into a
 * single ExtractionResult. At design time CacheMetadata validates the configuration and wraps each
 * extractor in an ActivityFunc whose delegate arguments are bound to that extractor's input and
 * output properties. At run time ExecuteAsync reads and checks the inputs and resolves the
 * document type from the classification result or the explicit id. It may remap the document
 * bounds, then hands the extractors to ExtractorExecutionStrategy together with this scope, which
 * implements IExtractorScheduler. Each child's completion or fault is routed through OnCompleted
 * or OnFaulted to callbacks held in implementation variables. The merged, optionally formatted
 * fields are mapped back to the original document and written to the output argument.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Activities;
using System.Collections.ObjectModel;
using System.Threading;
using System.Collections.Generic;
using UiPath.IntelligentOCR.Activities.DataExtraction.TaxonomyMappings;
using UiPath.IntelligentOCR.Activities.Properties;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Extraction;
using UiPath.TorvaVio.Utils;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentProcessing.Contracts.DataExtraction;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.TorvaVio.Telemetry;
using UiPath.IntelligentOCR.Activities.DataExtraction.Metrics;
using UiPath.IntelligentOCR.Activities.DataExtraction.ExtractionResults;
using UiPath.IntelligentOCR.Activities.Prerequisites;
using UiPath.IntelligentOCR.Activities.DataExtraction.Validation;
using UiPath.Shared.Activities;
using UiPath.TorvaVio.TaxonomyManager.Storage.Local;
using Resources = UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities;

namespace UiPath.IntelligentOCR.Activities.DataExtraction
{
    [LocalizedDisplayName(nameof(Resources.DataExtractionScopeDisplayName))]
    [LocalizedDescription(nameof(Resources.DataExtractionScopeDescription))]
    public class DataExtractionScope : AsyncTaskNativeActivity, IExtractorScheduler
    {
        /// <summary>
        /// Filled in CacheMetadata with one entry per extractor; ScheduleExtractor looks the
        /// function up by extractor instance, so only extractors present when metadata was cached
        /// can be scheduled.
        /// </summary>
        private readonly Dictionary<IExtractorActivity, ActivityFunc<ExtractorDocumentType, ResultsDocumentBounds, string, Document, string, ExtractorResult>> _actions;
        /// <summary>
        /// Its cached taxonomy is read only during design-time validation, and it is also handed to
        /// the taxonomy storage prerequisite.
        /// </summary>
        private readonly IFileTaxonomyProvider _fileTaxonomyProvider;
        #region Properties

        /// <summary>
        /// Gets or sets the classification result
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.ClassificationResultDisplayName))]
        [LocalizedDescription(nameof(Resources.ClassificationResultForExtractionDescription))]
        public InArgument<ClassificationResult> ClassificationResult { get; set; }

        /// <summary>
        /// Gets or sets the input DocumentType
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.DocumentTypeIdDisplayName))]
        [LocalizedDescription(nameof(Resources.DocumentTypeIdDescription))]
        public InArgument<string> DocumentTypeId { get; set; }

        /// <summary>
        /// Gets or sets the input text of the document
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.DocumentTextDisplayName))]
        [LocalizedDescription(nameof(Resources.DocumentTextDescription))]
        [RequiredArgument]
        public InArgument<string> DocumentText { get; set; }

        /// <summary>
        /// Gets or sets the input document object model of the document
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.DocumentObjectModelDisplayName))]
        [LocalizedDescription(nameof(Resources.DocumentObjectModelDescription))]
        [RequiredArgument]
        public InArgument<Document> DocumentObjectModel { get; set; }

        /// <summary>
        /// Gets or sets the document path
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.DocumentPathDisplayName))]
        [LocalizedDescription(nameof(Resources.DocumentPathDescription))]
        [RequiredArgument]
        public InArgument<string> DocumentPath { get; set; }

        /// <summary>
        /// Gets or sets the input document taxonomy
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.TaxonomyDisplayName))]
        [LocalizedDescription(nameof(Resources.TaxonomyDescription))]
        [RequiredArgument]
        public InArgument<DocumentTaxonomy> Taxonomy { get; set; }

        /// <summary>
        /// Gets or sets whether to format values if possible
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.FormatValuesIfPossibleDisplayName))]
        [LocalizedDescription(nameof(Resources.FormatValuesIfPossibleDescription))]
        [RequiredArgument]
        public bool FormatValuesIfPossible { get; set; } 

        /// <summary>
        /// Gets or sets the configuration taxonomy mappings
        /// </summary>
        [Browsable(false)]
        public string TaxonomyConfiguration { get; set; }

        /// <summary>
        /// Gets or sets the extraction result
        /// </summary>
        [LocalizedDisplayName(nameof(Resources.ExtractionResultsDisplayName))]
        [LocalizedDescription(nameof(Resources.ExtractionResultsDescription))]
        [LocalizedCategory(nameof(Resources.Output))]
        public OutArgument<ExtractionResult> ExtractionResult { get; set; } 

        /// <summary>
        /// Gets or sets the extractors of this scope
        /// </summary>
        [Browsable(false)]
        public Collection<IExtractorActivity> Extractors { get; set; }

        /// <summary>
        /// Held as implementation variables so each running instance keeps its own callbacks;
        /// ScheduleExtractor overwrites both on every call, so OnCompleted and OnFaulted invoke
        /// whichever pair was set most recently.
        /// </summary>
        private readonly Variable<Action<CompletedEventArgs>> _completeCallback = new Variable<Action<CompletedEventArgs>>();
        private readonly Variable<Action<FaultedEventArgs>> _faultCallback = new Variable<Action<FaultedEventArgs>>();
        #endregion

        #region Constructors
        /// <summary>
        /// Taking the provider as a parameter lets the taxonomy source be supplied instead of the
        /// fixed file path used by the public constructor.
        /// </summary>
        internal DataExtractionScope(IFileTaxonomyProvider fileTaxonomyProvider)
        {
            Extractors = new Collection<IExtractorActivity>();
            // Starts from a serialized empty configuration, so GetTaxonomyConfiguration always has
            // a string to deserialize before any mappings are configured.
            TaxonomyConfiguration = SerializationUtils.SerializeToString(new ExtractorTaxonomyConfiguration());
            _actions = new Dictionary<IExtractorActivity, ActivityFunc<ExtractorDocumentType, ResultsDocumentBounds, string, Document, string, ExtractorResult>>();
            _fileTaxonomyProvider = fileTaxonomyProvider;
            FormatValuesIfPossible = true;
            ActivityPrerequisites.Initialize(new TaxonomyStoragePrerequisite(_fileTaxonomyProvider));
        }

        /// <summary>
        /// The relative path is resolved by GetFullPath against the process's current working
        /// directory at construction time.
        /// </summary>
        public DataExtractionScope() : this(new FileTaxonomyProvider(System.IO.Path.GetFullPath(@"DocumentProcessing\taxonomy.json")))
        {

        }
        #endregion
        #region Methods

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Registers every InArgument and OutArgument property found by reflection, which
            // includes the ExtractionResult output.
            metadata.SetArgumentsCollection(metadata.GetArgumentsWithReflection());
            metadata.AddImplementationVariable(_completeCallback);
            metadata.AddImplementationVariable(_faultCallback);
            // The children collection is left empty: extractors are registered only as delegates
            // below, so they run through ScheduleFunc rather than as ordinary children.
            metadata.SetChildrenCollection(new Collection<Activity>());
            // CacheMetadata can run more than once; without clearing, the Add below would throw on
            // an extractor that is already a key.
            _actions.Clear();

            // Validation only records errors and never returns early, so delegates are still built
            // for every extractor even when the configuration is invalid.
            OnCacheMetadataValidate(metadata);

            foreach (IExtractorActivity extractorActivity in Extractors)
            {
                // Fresh delegate arguments are created for each extractor so no two functions
                // share argument instances.
                DelegateInArgument<ExtractorDocumentType> capabilities = new DelegateInArgument<ExtractorDocumentType>("ExtractorDocumentType");
                DelegateInArgument<ResultsDocumentBounds> documentBounds = new DelegateInArgument<ResultsDocumentBounds>("DocumentBounds");
                DelegateInArgument<string> documentText = new DelegateInArgument<string>("DocumentText");
                DelegateInArgument<Document> documentObjectModel = new DelegateInArgument<Document>("DocumentObjectModel");
                DelegateInArgument<string> documentPath = new DelegateInArgument<string>("DocumentPath");
                DelegateOutArgument<ExtractorResult> extractorResult = new DelegateOutArgument<ExtractorResult>("ExtractorResult");

                // Binding the extractor's properties to the delegate arguments is what makes the
                // values passed to ScheduleFunc reach the extractor, and its ExtractorResult flow
                // back as the function's result.
                extractorActivity.ExtractorDocumentType = capabilities;
                extractorActivity.DocumentBounds = documentBounds;
                extractorActivity.DocumentText = documentText;
                extractorActivity.DocumentObjectModel = documentObjectModel;
                extractorActivity.DocumentPath = documentPath;
                extractorActivity.ExtractorResult = extractorResult;

                ActivityFunc<ExtractorDocumentType, ResultsDocumentBounds, string, Document, string, ExtractorResult> func =
                    new ActivityFunc<ExtractorDocumentType, ResultsDocumentBounds, string, Document, string, ExtractorResult>
                {
                    Argument1 = capabilities,
                    Argument2 = documentBounds,
                    Argument3 = documentText,
                    Argument4 = documentObjectModel,
                    Argument5 = documentPath,
                    Result = extractorResult,
                    Handler = extractorActivity as Activity
                };

                // Declaring the function as a delegate is required before the runtime will allow
                // it to be scheduled from this activity.
                metadata.AddDelegate(func);
                _actions.Add(extractorActivity, func);
            }
        }

        protected override async Task<Action<NativeActivityContext>> ExecuteAsync(NativeActivityContext context, CancellationToken cancellationToken)
        {
            ITelemetryService telemetryService = TelemetryService.GetInstance(context);
            Stopwatch stopWatch = Stopwatch.StartNew();
            ClassificationResult classificationResult = GetClassificationResult(context);
            Document dom = GetDom(context);
            DocumentTaxonomy taxonomy = Taxonomy.Get(context);
            string text = GetText(context);
            string originalFile = GetOriginalFile(context);
            string documentTypeId = GetDocumentTypeId(context);
            // A classification result takes precedence; the explicit DocumentTypeId is used only
            // when no classification result is supplied. Design-time validation requires exactly
            // one of the two to be bound.
            string requestedDocTypeId = classificationResult?.DocumentTypeId ?? documentTypeId;
            // Matching ignores case, so a requested "Invoice" finds a taxonomy type with id
            // "invoice"; the result is null when no type matches.
            DocumentType taxonomyDocType = taxonomy.DocumentTypes.FirstOrDefault(d => String.Equals(d.DocumentTypeId, requestedDocTypeId, StringComparison.OrdinalIgnoreCase));
            // Throws ArgumentException on a DOM and text length mismatch, a missing document type
            // id, or a type absent from the taxonomy, before any extractor runs.
            CheckExtractionArguments(dom, text, requestedDocTypeId, taxonomyDocType);
            ResultsDocumentBounds docBounds = GetDocumentBounds(classificationResult, dom);

            ExtractorTaxonomyConfiguration taxonomyConfiguration = GetTaxonomyConfiguration();
            // Keeps the unmapped bounds so the result and the telemetry describe the original
            // document even after the bounds are remapped below.
            ResultsDocumentBounds originalBounds = docBounds;
            // The handler is disposed when the method ends; it is null when no mapping is needed,
            // and every later use of it is null-safe.
            using var documentBounds = DocumentBoundsHandler.ShouldMap(docBounds, dom) ?
                    DocumentBoundsHandler.Create(docBounds, dom, text, originalFile, "du_extr_scope") : null;
            // From here on the extractors see the remapped bounds, DOM, text and file path instead
            // of the original inputs.
            if (documentBounds != null)
            {
                docBounds = documentBounds.NewBounds;
                dom = documentBounds.NewDom;
                text = documentBounds.NewText;
                originalFile = documentBounds.NewOriginalFilePath;
            }
            // The strategy receives the same inputs for every extractor; null entries in its
            // output are dropped before the merge.
            var extractorResults = (await ((IExtractorExecutionStrategy)new ExtractorExecutionStrategy(this, Extractors, requestedDocTypeId, taxonomy, taxonomyConfiguration, taxonomyDocType, docBounds, text, dom, originalFile)).Execute(context))
                .Where(er => er != null).ToArray();

            var fields = taxonomy.GetFields(requestedDocTypeId);
            // Ordering by OriginalExtractorOrder gives the merge a fixed sequence of data point
            // collections, independent of the order in which extractors finished.
            var dataPointCollections = extractorResults.OrderBy(o => o.OriginalExtractorOrder).Select(o => o.Result.DataPoints).ToArray();
            // The merge works from the taxonomy fields of the requested type and also returns
            // partial metrics that are passed on to telemetry.
            var dataPoints = ExtractionResultsProcessor.MergeResultsAndFillInBlanks(fields, dataPointCollections, out var partialScopeMetrics);
            string derivedPartsExtractErrors = null;
            // A failure while extracting derived parts is traced and reported to telemetry but
            // does not fail the activity; the merged data points are still returned.
            if (FormatValuesIfPossible)
            {
                try
                {
                    ExtractionResultsProcessor.ExtractDerivedParts(dom, fields, dataPoints);
                }
                catch (Exception e)
                {
                    derivedPartsExtractErrors = $"An error occured while extracting derived parts: {e}";
                    Trace.TraceError(derivedPartsExtractErrors);
                }
            }

            // Runs after formatting so the derived values are mapped back together with the
            // fields; nothing happens when no remapping was done.
            documentBounds?.MapResultsToOriginalDocument(dataPoints);
            // Uses the original bounds, but the document id of the DOM in use at this point, which
            // is the remapped one when mapping happened.
            ExtractionResult extractionResults = CreateExtractionResult(classificationResult, requestedDocTypeId, originalBounds, taxonomy, dom.DocumentId);
            extractionResults.ResultsDocument.Fields = dataPoints;
            extractionResults.ExtractorPayloads = GetExtractorPayloads(extractorResults);
            extractionResults.ResultsDocument.Language = LanguageDetection.GetMostCommonLanguage(dom);
            stopWatch.Stop();
            // The elapsed time covers everything from reading the inputs to building the result,
            // including all extractor runs.
            ScopeTelemetryService.TrackScopeMetrics(Extractors, fields, originalBounds, extractorResults, partialScopeMetrics, telemetryService, stopWatch.ElapsedMilliseconds, derivedPartsExtractErrors);
            // The output argument is set in the returned callback, which receives a fresh context
            // after the awaited work completes.
            return endContext =>
            {
                ExtractionResult.Set(endContext, extractionResults);
            };
        }

        /// <summary>
        /// Emits a payload only for results with a non-blank alias, using the alias as its id; for
        /// example, results with aliases "a", " " and "b" yield two payloads.
        /// </summary>
        private ExtractorPayload[] GetExtractorPayloads(ExecuteExtractorResult[] extractorResults)
        {
            var extractorPayloads = new List<ExtractorPayload>();
            foreach (var result in extractorResults.Where(r => !String.IsNullOrWhiteSpace(r.Alias)))
            {
                var extractorPayload = new ExtractorPayload
                {
                    Id = result.Alias,
                    Payload = result.Result.Payload
                };
                extractorPayloads.Add(extractorPayload);
            }
            return extractorPayloads.ToArray();
        }

        /// <summary>
        /// The text-length check runs first, so a DOM and text mismatch is reported even when the
        /// document type id is also missing.
        /// </summary>
        private static void CheckExtractionArguments(Document dom, string documentText, string documentTypeId, DocumentType taxonomyDocType)
        {
            if (!DataValidator.TextLengthMatches(DocumentMapper.Map(dom), documentText))
            {
                throw new ArgumentException(Resources.DomTextMismatch);
            }

            if (string.IsNullOrEmpty(documentTypeId))
            {
                throw new ArgumentException(Resources.NoDocumentTypeId);
            }
            if (taxonomyDocType == null)
            {
                throw new ArgumentException(String.Format(Resources.ConfigurationIsIncompatible, documentTypeId, Resources.DataExtractionScopeDisplayName));
            }
        }
        private void OnCacheMetadataValidate(NativeActivityMetadata metadata)
        {
            // Exclusive or: binding exactly one of ClassificationResult and DocumentTypeId passes,
            // while binding both or neither adds the error.
            if (!((ClassificationResult?.Expression != null) ^ (DocumentTypeId?.Expression != null)))
            {
                metadata.AddValidationError(String.Format(Resources.OneAndOnlyOneFieldMustBeFilledIn, Resources.ClassificationResultDisplayName, Resources.DocumentTypeIdDisplayName));
            }

            if (!Extractors.Any())
            {
                metadata.AddValidationError(Resources.MissingExtractorException);
            }

            // A PersistenceId must be empty or begin with "UI"; any other value is rejected.
            if (Extractors.Any(e => !string.IsNullOrEmpty(e.PersistenceId) && !e.PersistenceId.StartsWith("UI")))
            {
                metadata.AddValidationError(Resources.DoNotAssignAnyValueToPersistenceId);
            }

            ExtractorTaxonomyConfiguration configuration = GetTaxonomyConfiguration();
            foreach (IExtractorActivity extractor in Extractors)
            {
                // Every extractor needs a non-blank PersistenceId that has an entry in the
                // taxonomy mappings; the error names the extractor by its display name.
                if (string.IsNullOrWhiteSpace(extractor.PersistenceId) || !configuration.TaxonomyMappings.ContainsKey(extractor.PersistenceId))
                {
                    metadata.AddValidationError(String.Format(Resources.PleaseConfigureAllExtractors, extractor.DisplayName));
                }

                // An extractor may derive from any public or private accepted base type, but the
                // error message lists only the public ones.
                if (!s_acceptedPublicChildrenTypes.Any(c => c.IsInstanceOfType(extractor)) && !s_acceptedPrivateChildrenTypes.Any(c => c.IsInstanceOfType(extractor)))
                {
                    string allowedTypes = string.Join(", ", s_acceptedPublicChildrenTypes.Select(a => a.Name));
                    metadata.AddValidationError(String.Format(Resources.ExtractorMustDeriveFromAbstractClasses, extractor.GetType().Name, allowedTypes));
                }
            }

            // check taxonomy
            UiPath.TorvaVio.Data.Taxonomy.DocumentTaxonomy taxonomy = _fileTaxonomyProvider.GetCachedTaxonomy();
            // The whole configuration is also checked against the taxonomy cached by the file
            // provider, and the validator's message is reported as it is.
            if (!TaxonomyConfigurationValidator.IsValid(configuration, taxonomy, out string error))
            {
                metadata.AddValidationError(error);
            }
        }
        /// <summary>
        /// Without a classification result the bounds cover the whole document, built from the
        /// DOM's page count and its length.
        /// </summary>
        private static ResultsDocumentBounds GetDocumentBounds(ClassificationResult classificationResult, Document dom)
        {
            if(classificationResult != null)
            {
                return classificationResult.DocumentBounds;
            }
            return new ResultsDocumentBounds(dom.Pages.Length, dom.Length);
        }

        /// <summary>
        /// With a classification result, that result is converted directly and the documentTypeId,
        /// bounds and documentId parameters are not used.
        /// </summary>
        private ExtractionResult CreateExtractionResult(ClassificationResult classificationResult, string documentTypeId, ResultsDocumentBounds bounds, DocumentTaxonomy taxonomy, string documentId)
        {
            if (classificationResult != null)
            {
                return classificationResult.AsExtractionResult(taxonomy);
            }
            
            // The type is looked up again with the same case-insensitive rule as ExecuteAsync and
            // fails with the same message when it is absent.
            DocumentType docTypeProps = taxonomy.DocumentTypes.FirstOrDefault(d => String.Equals(d.DocumentTypeId, documentTypeId, StringComparison.OrdinalIgnoreCase));
            if(docTypeProps == null)
            {
                throw new ArgumentException(string.Format(Resources.ConfigurationIsIncompatible, documentTypeId, Resources.DataExtractionScopeDisplayName));
            }
            // Builds a fresh result at version 0 whose document type is marked as automatically
            // determined; its fields are filled in afterwards by ExecuteAsync.
            return new ExtractionResult
            {
                DocumentId = documentId,
                ResultsVersion = 0,
                ResultsDocument = new ResultsDocument
                {
                    DocumentTypeId = documentTypeId,
                    DocumentTypeName = docTypeProps.Name,
                    Bounds = bounds,
                    DocumentCategory = docTypeProps.Category,
                    DocumentGroup= docTypeProps.Group,
                    DocumentTypeSource = ResultsDataSource.Automatic,
                    DocumentTypeField = new ResultsValue(docTypeProps.Name, new ResultsContentReference(), 1f, -1f),
                    DataVersion = 0,
                    DocumentTypeDataVersion = 0
                }
            };
        }
        /// <summary>
        /// The DOM, text and path getters turn a null input into an ArgumentException, while the
        /// classification result and document type id getters may return null.
        /// </summary>
        private Document GetDom(ActivityContext context)
        {
            return DocumentObjectModel.Get(context) ?? throw new ArgumentException(Resources.MissingDomException);
        }
        private ClassificationResult GetClassificationResult(ActivityContext context)
        {
            return ClassificationResult.Get(context);
        }
        private string GetDocumentTypeId(ActivityContext context)
        {
            return DocumentTypeId.Get(context);
        }
        private string GetText(ActivityContext context)
        {
            return DocumentText.Get(context) ?? throw new ArgumentException(Resources.MissingTextException);
        }
        private string GetOriginalFile(ActivityContext context)
        {
            return DocumentPath.Get(context) ?? throw new ArgumentException(Resources.MissingOriginalFilePathException);
        }
        /// <summary>
        /// The configuration string is deserialized again on every call, so each caller gets its
        /// own instance.
        /// </summary>
        private ExtractorTaxonomyConfiguration GetTaxonomyConfiguration()
        {
            return SerializationUtils.DeserializeFromString<ExtractorTaxonomyConfiguration>(TaxonomyConfiguration);
        }

        /// <summary>
        /// Extractors must derive from one of these types; only the public list is shown to the
        /// user in the validation message.
        /// </summary>
        private static readonly Type[] s_acceptedPublicChildrenTypes = new[] { typeof(ExtractorCodeActivity), typeof(ExtractorAsyncCodeActivity), typeof(ExtractorNativeActivity) };
        private static readonly Type[] s_acceptedPrivateChildrenTypes = new[] { typeof(ExtractorAsyncTaskActivity)};

        /// <summary>
        /// Stores the caller's callbacks, then schedules the extractor's prepared function with the
        /// given inputs. OnCompleted or OnFaulted later forward the outcome to those callbacks.
        /// </summary>
        ActivityInstance IExtractorScheduler.ScheduleExtractor(NativeActivityContext context, IExtractorActivity extractorActivity, ExtractorDocumentType capabilities, ResultsDocumentBounds bounds, string documentText, Document dom,
            string originalFilePath, Action<CompletedEventArgs> completeCallback, Action<FaultedEventArgs> faultCallback)
        {
            _completeCallback.Set(context, completeCallback);
            _faultCallback.Set(context, faultCallback);
            Trace.TraceInformation($"Executing extractor {extractorActivity.GetType()} with id {extractorActivity.PersistenceId}");
            // The indexer throws if the extractor was not registered during CacheMetadata.
            return context.ScheduleFunc(_actions[extractorActivity], capabilities, bounds, documentText, dom, originalFilePath, OnCompleted, OnFaulted);
        }

        /// <summary>
        /// Recovers the extractor from the faulted instance, traces the exception, and forwards the
        /// fault context, exception and extractor to the stored fault callback.
        /// </summary>
        private void OnFaulted(NativeActivityFaultContext faultContext, Exception propagatedException, ActivityInstance propagatedFrom)
        {
            IExtractorActivity extractorActivity = (IExtractorActivity)(propagatedFrom.Activity);
            Trace.TraceError($"Error performing document extraction for {extractorActivity.GetType()} with id {extractorActivity.PersistenceId}: {propagatedException}");
            _faultCallback.Get(faultContext).Invoke(new FaultedEventArgs(faultContext, propagatedException, extractorActivity as IExtractorActivity));
        }

        /// <summary>
        /// Recovers the extractor from the completed instance and passes it with its
        /// ExtractorResult to the stored completion callback.
        /// </summary>
        private void OnCompleted(NativeActivityContext context, ActivityInstance completedInstance, ExtractorResult result)
        {
            IExtractorActivity extractorActivity = (IExtractorActivity)(completedInstance.Activity);
            Trace.TraceInformation($"Extractor completed successfully: {extractorActivity.GetType()} with id {extractorActivity.PersistenceId}");
            _completeCallback.Get(context).Invoke(new CompletedEventArgs(context, extractorActivity, result));
        }
        #endregion
    }
}
