/*
 * Runs a set of child classifier activities over one document and outputs the classifications from
 * the first classifier whose result has any. CacheMetadata wraps each classifier in an
 * ActivityFunc bound to fresh delegate arguments and validates the serialized taxonomy
 * configuration. ExecuteAsync checks the inputs, schedules every classifier that has mapped
 * document types, and awaits one TaskCompletionSource per scheduled classifier. OnCompleted and
 * OnFaulted both go through SetResult, which maps classifier type ids back to taxonomy ids,
 * applies the confidence threshold, queues metrics and completes that classifier's task. Metrics
 * are reported once all tasks have finished.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Classification;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.IntelligentOCR.Activities.DataExtraction.Validation;
using UiPath.IntelligentOCR.Activities.DocumentClassification.Metrics;
using UiPath.IntelligentOCR.Activities.DocumentClassification.TaxonomyMappings;
using UiPath.IntelligentOCR.Activities.Prerequisites;
using UiPath.IntelligentOCR.Activities.Properties;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Extraction;
using UiPath.TorvaVio.Telemetry;
using UiPath.TorvaVio.TaxonomyManager.Storage.Local;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.Utils.Tasks;
using UiPathShared = UiPath.Shared.Activities;

namespace UiPath.IntelligentOCR.Activities.DocumentClassification
{
    /// <summary>
    /// Classifiers are not registered as children but as handlers of delegates, so the scope
    /// chooses at run time which ones to schedule and with what arguments.
    /// </summary>
    [LocalizedDisplayName(nameof(UiPath_IntelligentOCR_Activities.ClassifyDocumentScopeDisplayName))]
    [LocalizedDescription(nameof(UiPath_IntelligentOCR_Activities.ClassifyDocumentScopeDescription))]
    public class ClassifyDocumentScope : UiPathShared.AsyncTaskNativeActivity
    {
        #region Properties

        [RequiredArgument]
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("DocumentTextDisplayName")]
        [LocalizedDescription("DocumentTextDescription")]
        public InArgument<string> DocumentText { get; set; }

        [RequiredArgument]
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("DocumentObjectModelDisplayName")]
        [LocalizedDescription("DocumentObjectModelDescription")]
        public InArgument<Document> DocumentObjectModel { get; set; }

        [RequiredArgument]
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("DocumentPathDisplayName")]
        [LocalizedDescription("DocumentPathDescription")]
        public InArgument<string> DocumentPath { get; set; }

        [RequiredArgument]
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("TaxonomyDisplayName")]
        [LocalizedDescription("TaxonomyDescription")]
        public InArgument<DocumentTaxonomy> Taxonomy { get; set; }

        [LocalizedCategory("Output")]
        [LocalizedDisplayName("ClassificationResultsDisplayName")]
        [LocalizedDescription("ClassificationResultsDescription")]
        public OutArgument<ClassificationResult[]> ClassificationResults { get; set; }

        /// <summary>
        /// Serialized ClassifierTaxonomyConfiguration; GetConfiguration parses it again on each
        /// call, so edits to this string take effect without other state to refresh.
        /// </summary>
        [Browsable(false)]
        public string TaxonomyConfiguration { get; set; }

        /// <summary>
        /// Order matters: a classifier's position in this collection is the index used for the
        /// metric arrays and the stopwatch wrapper in ExecuteAsync.
        /// </summary>
        [Browsable(false)]
        public Collection<IClassifierActivity> Classifiers { get; set; }

        #endregion

        #region Private Fields

        /// <summary>
        /// Validation accepts a classifier if it is an instance of any type in this list or the
        /// private list, but its error message names only these public types.
        /// </summary>
        private static readonly Type[] s_acceptedPublicChildrenTypes = new[]
        {
            typeof(ClassifierCodeActivity),
            typeof(ClassifierAsyncCodeActivity),
            typeof(ClassifierNativeActivity)
        };

        private static readonly Type[] s_acceptedPrivateChildrenTypes = new[]
        {
            typeof(ClassifierAsyncTaskActivity),
            typeof(TrainableClassifierAsyncTaskActivity)
        };

        /// <summary>
        /// Maps each classifier to the ActivityFunc built for it; rebuilt on every CacheMetadata
        /// pass and looked up in ExecuteAsync to schedule that classifier.
        /// </summary>
        private readonly Dictionary<IClassifierActivity, ActivityFunc<string, Document, string, ClassifierDocumentType[], ClassifierResult>> _actions;
        /// <summary>
        /// Per-execution map from classifier activity to the task that SetResult completes; held in
        /// an implementation variable so the callbacks can reach it through their context.
        /// </summary>
        private readonly Variable<Dictionary<Activity, TaskCompletionSource<ClassifierResult>>> _tasks = new Variable<Dictionary<Activity, TaskCompletionSource<ClassifierResult>>>();
        /// <summary>
        /// An instance field, not a workflow variable, so every execution of this activity object
        /// enqueues into the same queue that is handed to TrackMetrics.
        /// </summary>
        private readonly ConcurrentQueue<RunClassifierPartialMetrics> _runClassifierMetrics = new ConcurrentQueue<RunClassifierPartialMetrics>();
        private readonly IFileTaxonomyProvider _fileTaxonomyProvider;

        #endregion

        #region Constructors

        /// <summary>
        /// Takes the taxonomy provider as a parameter and registers a storage prerequisite built on
        /// that same provider.
        /// </summary>
        internal ClassifyDocumentScope(IFileTaxonomyProvider fileTaxonomyProvider)
        {
            Classifiers = new Collection<IClassifierActivity>();
            // Starts from an empty serialized configuration so GetConfiguration can always
            // deserialize something before the designer fills it in.
            TaxonomyConfiguration = SerializationUtils.SerializeToString(new ClassifierTaxonomyConfiguration());
            _actions = new Dictionary<IClassifierActivity, ActivityFunc<string, Document, string, ClassifierDocumentType[], ClassifierResult>>();

            _fileTaxonomyProvider = fileTaxonomyProvider;

            ActivityPrerequisites.Initialize(new TaxonomyStoragePrerequisite(_fileTaxonomyProvider));
        }

        /// <summary>
        /// The taxonomy file path is resolved against the process's current directory at
        /// construction time.
        /// </summary>
        public ClassifyDocumentScope() : this(new UiPath.TorvaVio.TaxonomyManager.Storage.Local.FileTaxonomyProvider(System.IO.Path.GetFullPath(@"DocumentProcessing\taxonomy.json")))
        {
        }

        #endregion

        #region Protected Methods

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            metadata.SetArgumentsCollection(metadata.GetArgumentsWithReflection());
            metadata.AddImplementationVariable(_tasks);
            // An empty children collection keeps the classifiers from being treated as direct
            // children; they are reachable only through the delegates added below.
            metadata.SetChildrenCollection(new Collection<Activity>());
            // CacheMetadata can run more than once; without clearing, _actions.Add would throw on
            // a classifier already present.
            _actions.Clear();

            // Validation errors are only recorded, so the delegate wiring below still runs even
            // when configuration is invalid.
            OnCacheMetadataValidate(metadata);

            foreach (IClassifierActivity classifier in Classifiers)
            {
                DelegateInArgument<string> documentTextArgument = new DelegateInArgument<string>("DocumentText");
                DelegateInArgument<Document> documentObjectModelArgument = new DelegateInArgument<Document>("DocumentObjectModel");
                DelegateInArgument<string> documentPathArgument = new DelegateInArgument<string>("DocumentPath");
                DelegateInArgument<ClassifierDocumentType[]> documentTypes = new DelegateInArgument<ClassifierDocumentType[]>("DocumentTypes");
                DelegateOutArgument<ClassifierResult> classificationResultArgument = new DelegateOutArgument<ClassifierResult>("ClassificationResult");

                // Replacing the classifier's arguments with these delegate arguments makes the
                // values passed to ScheduleFunc flow into the classifier and its result flow back
                // out.
                classifier.DocumentText = documentTextArgument;
                classifier.DocumentObjectModel = documentObjectModelArgument;
                classifier.DocumentPath = documentPathArgument;
                classifier.DocumentTypes = documentTypes;
                classifier.ClassifierResult = classificationResultArgument;

                var action = new ActivityFunc<string, Document, string, ClassifierDocumentType[], ClassifierResult>()
                {
                    Argument1 = documentTextArgument,
                    Argument2 = documentObjectModelArgument,
                    Argument3 = documentPathArgument,
                    Argument4 = documentTypes,
                    Result = classificationResultArgument,
#pragma warning disable CS0618 // Type or member is obsolete
                    Handler = (Activity)classifier
#pragma warning restore CS0618 // Type or member is obsolete
                };
                metadata.AddDelegate(action);
                _actions.Add(classifier, action);
            }
        }

        protected override async Task<Action<NativeActivityContext>> ExecuteAsync(NativeActivityContext context, CancellationToken cancellationToken)
        {
            ITelemetryService telemetry = TelemetryService.GetInstance(context);

            Stopwatch scopeSw = Stopwatch.StartNew();
            Dictionary<Activity, TaskCompletionSource<ClassifierResult>> taskSources = new Dictionary<Activity, TaskCompletionSource<ClassifierResult>>();
            // Stored before any scheduling so SetResult can find the task for a classifier when
            // its completion or fault callback arrives.
            _tasks.Set(context, taskSources);

            string documentText = GetText(context);
            Document dom = GetDom(context);
            // The text must have the same length as the text mapped from the DOM; a mismatch stops
            // the whole scope before any classifier runs.
            if (!DataValidator.TextLengthMatches(DocumentMapper.Map(dom), documentText))
            {
                throw new ArgumentException(UiPath_IntelligentOCR_Activities.DomTextMismatch);
            }

            string originalFilePath = GetOriginalFile(context);
            DocumentTaxonomy taxonomy = GetTaxonomy(context);
            ClassifierTaxonomyConfiguration configuration = GetConfiguration();
            // One slot per classifier by position; classifiers that are not scheduled keep a count
            // of zero.
            int[] requestedDocTypeCounts = new int[Classifiers.Count];

            foreach (IClassifierActivity classifier in Classifiers)
            {
                ImmutableArray<ClassifierDocumentTypeMapping> documentTypeMappings = GetDocumentTypeMappings(classifier, configuration);

                // A classifier with no mapped document types is skipped entirely and gets no task,
                // so it neither runs nor delays the await below.
                if (documentTypeMappings.Any())
                {
                    if (!TaxonomyConfigurationValidator.IsValid(documentTypeMappings, taxonomy, out string message))
                    {
                        throw new ArgumentException(message);
                    }

                    ClassifierDocumentType[] documentTypeMappingsArray = documentTypeMappings.Select(c =>
                    {
                        // The normalized classifier id is sent when it is non-empty; otherwise the
                        // original taxonomy id is sent, which UpdateAndGetDocumentTypeId later
                        // matches the same way.
                        var normalizedId = ClassifierTaxonomyConfiguration.NormalizeId(c.ClassifierDocumentTypeId);
                        return new ClassifierDocumentType()
                        {
#pragma warning disable CS0612 // Type or member is obsolete
                            DocumentTypeId = !String.IsNullOrEmpty(normalizedId) ? normalizedId : c.OriginalDocumentTypeId
#pragma warning restore CS0612 // Type or member is obsolete
                        };
                    }).ToArray();

                    requestedDocTypeCounts[Classifiers.IndexOf(classifier)] = documentTypeMappingsArray.Length;

                    // The key is the classifier cast to Activity, the same object that arrives as
                    // activityInstance.Activity in SetResult, so the callback finds this entry;
                    // the source must exist before scheduling.
                    taskSources.Add((Activity)classifier, new TaskCompletionSource<ClassifierResult>());
                    context.ScheduleFunc(
                        _actions[classifier],
                        documentText,
                        dom,
                        originalFilePath,
                        documentTypeMappingsArray,
                        OnCompleted,
                        OnFaulted);
                }
            }

            // Results keep the order in which taskSources is enumerated; if nothing was scheduled
            // the await completes at once with an empty array and the output becomes an empty
            // array.
            var classifierResults = await Task.WhenAll(taskSources.Select(pair =>
            {
                int index = Classifiers.IndexOf((IClassifierActivity)pair.Key);
                return pair.Value.Task.RunWithStopwatch(index);
            }));

            // Null results from faults, unmapped output or an empty post-threshold array are
            // passed over, so a later classifier's result is used when an earlier one yields
            // nothing.
            var classifierResult = classifierResults
                .Select(t => t.TaskResult)
                .FirstOrDefault(r => r?.Classifications?.Any() == true);

            scopeSw.Stop();
            ScopeTelemetryService.TrackMetrics(telemetry, classifierResults, _runClassifierMetrics, requestedDocTypeCounts, scopeSw.ElapsedMilliseconds);

            // Output arguments are set in the returned callback, which receives the context in
            // which the activity completes.
            return endContext =>
            {
                ClassificationResults.Set(endContext, classifierResult?.Classifications ?? Array.Empty<ClassificationResult>());
            };
        }

        /// <summary>
        /// Indexes the mappings by the classifier's PersistenceId; OnCacheMetadataValidate reports
        /// classifiers whose id is blank or absent from the configuration.
        /// </summary>
        private ImmutableArray<ClassifierDocumentTypeMapping> GetDocumentTypeMappings(IClassifierActivity classifier, ClassifierTaxonomyConfiguration configuration)
        {
            return configuration
                            .TaxonomyMappings[classifier.PersistenceId]
                            .DocumentTypeMappings
                            .Values
                            .Where(c => c.IsDocumentTypeIdMapped)
                            .ToImmutableArray();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Adds design-time errors for a missing classifier, a PersistenceId not starting with
        /// "UI", an unconfigured classifier, an unaccepted classifier type, or a configuration that
        /// fails against the cached taxonomy.
        /// </summary>
        private void OnCacheMetadataValidate(NativeActivityMetadata metadata)
        {
            if (!Classifiers.Any())
            {
                metadata.AddValidationError(UiPath_IntelligentOCR_Activities.MissingClassifierException);
                // With no classifiers nothing else can be checked, so only this single error is
                // reported.
                return;
            }

            if (Classifiers.Any(e => !String.IsNullOrEmpty(e.PersistenceId) && !e.PersistenceId.StartsWith("UI")))
            {
                metadata.AddValidationError(UiPath_IntelligentOCR_Activities.DoNotAssignAnyValueToPersistenceId);
            }

            var taxonomyClassificationConfiguration = GetConfiguration();

            foreach (var classifier in Classifiers)
            {
                if (string.IsNullOrWhiteSpace(classifier.PersistenceId) || !taxonomyClassificationConfiguration.TaxonomyMappings.ContainsKey(classifier.PersistenceId))
                {
                    metadata.AddValidationError(string.Format(UiPath_IntelligentOCR_Activities.PleaseConfigureAllClassifiers, ((Activity)classifier).DisplayName));
                }

                if (
                    !s_acceptedPublicChildrenTypes.Any(c => c.IsInstanceOfType(classifier)) &&
                    !s_acceptedPrivateChildrenTypes.Any(c => c.IsInstanceOfType(classifier))
                )
                {
                    var childrenTypes = string.Join(", ", s_acceptedPublicChildrenTypes.Select(a => a.Name));
                    metadata.AddValidationError(string.Format(UiPath_IntelligentOCR_Activities.ClassifierMustDeriveFromAbstractClasses, classifier.GetType().Name, childrenTypes));
                }
            }

            // Checks the configuration against the taxonomy cached by the file provider, not
            // against the Taxonomy argument that ExecuteAsync validates at run time.
            UiPath.TorvaVio.Data.Taxonomy.DocumentTaxonomy cachedTaxonomy = _fileTaxonomyProvider.GetCachedTaxonomy();
            if (!TaxonomyConfigurationValidator.IsValid(taxonomyClassificationConfiguration, cachedTaxonomy, scopeName: UiPath_IntelligentOCR_Activities.ClassifyDocumentScopeDisplayName, out string message))
            {
                metadata.AddValidationError(message);
            }
        }

        private ClassifierTaxonomyConfiguration GetConfiguration()
        {
            return SerializationUtils.DeserializeFromString<ClassifierTaxonomyConfiguration>(TaxonomyConfiguration);
        }

        private void OnCompleted(NativeActivityContext context, ActivityInstance completedInstance, ClassifierResult result)
        {
            SetResult(context, completedInstance, result);
        }

        /// <summary>
        /// Handling the fault keeps one failing classifier from faulting the scope; its task gets a
        /// null result, so classification falls back to the other classifiers.
        /// </summary>
        private void OnFaulted(NativeActivityFaultContext faultContext, Exception propagatedException, ActivityInstance propagatedFrom)
        {
            Trace.TraceError($"Error performing document classification: {propagatedException}");
            faultContext.HandleFault();
            SetResult(faultContext, propagatedFrom, null);
        }

        /// <summary>
        /// Shared completion path: it maps and filters the classifier's output, enqueues its
        /// metrics, and completes the matching task; a null result or null Classifications
        /// completes it with null.
        /// </summary>
        private void SetResult(NativeActivityContext context, ActivityInstance activityInstance, ClassifierResult result)
        {
            Dictionary<Activity, TaskCompletionSource<ClassifierResult>> tasks = _tasks.Get(context);
            var activity = (IClassifierActivity)activityInstance.Activity;
            string activityId = activity.PersistenceId;

            if (result?.Classifications != null)
            {
                // Drops classifications whose type id matches no mapped type for this classifier;
                // as a side effect, those kept have DocumentTypeId rewritten to the taxonomy id.
                result.Classifications = result.Classifications
                    .Where(r => UpdateAndGetDocumentTypeId(activityId, r) != null)
                    .ToArray();

                // Only results without a classifier name get one, taken from the activity's
                // display name or, if that is null, its type name.
                foreach (var classificationResult in result.Classifications.Where(i => i != null && i.ClassifierName == null))
                {
                    classificationResult.ClassifierName = activityInstance.Activity.DisplayName ?? activityInstance.Activity.GetType().ToString();
                }

                float minimumConfidence = GetConfiguration().GetConfidenceNormalized(activityId);

                // If no classification survives mapping the task gets null; otherwise those below
                // the threshold are dropped, e.g. confidences 0.9 and 0.4 with a minimum of 0.5
                // keep only the first, and an all-dropped array counts as no result.
                ClassifierResult updatedResult = result.Classifications.Any()
                    ? new ClassifierResult(result.Classifications.Where(c => c.Confidence >= minimumConfidence).ToArray())
                    : null;

                // Counts distinct taxonomy ids among the mapped classifications, taken before the
                // confidence filter is applied.
                int requestedDocTypeCount = result.Classifications.Select(c => c.DocumentTypeId).Distinct().Count();
                _runClassifierMetrics.Enqueue(new RunClassifierPartialMetrics(
                    activityInstance.Activity.GetType().FullName,
                    result.Classifications.Sum(c => c.DocumentBounds.PageCount),
                    requestedDocTypeCount,
                    Classifiers.IndexOf(activity)));

                // TrySetResult leaves an already completed task unchanged instead of throwing.
                tasks[activityInstance.Activity].TrySetResult(updatedResult);
            }
            else
            {
                tasks[activityInstance.Activity].TrySetResult(null);
            }
        }

        /// <summary>
        /// Finds the mapped entry matching the result's id and returns the taxonomy id, or null
        /// when none matches. If a mapping's normalized id is "A" and its original id is "B", a
        /// result "A" is rewritten to "B"; when the normalized id is empty, a result "B" matches
        /// directly and stays "B".
        /// </summary>
        private string UpdateAndGetDocumentTypeId(string id, ClassificationResult result)
        {
            ClassifierDocumentTypeMapping mapping = GetConfiguration().TaxonomyMappings[id]
                .DocumentTypeMappings
                .Values
                .Where(m => m.IsDocumentTypeIdMapped)
                .FirstOrDefault(c =>
                {
                    var normalizedId = ClassifierTaxonomyConfiguration.NormalizeId(c.ClassifierDocumentTypeId);
                    return result.DocumentTypeId == normalizedId ||
#pragma warning disable CS0612 // Type or member is obsolete
                        (String.IsNullOrEmpty(normalizedId) && result.DocumentTypeId == c.OriginalDocumentTypeId);
#pragma warning restore CS0612 // Type or member is obsolete
                });

            if (mapping == null)
            {
                return null;
            }

#pragma warning disable CS0612 // Type or member is obsolete
            result.DocumentTypeId = mapping.OriginalDocumentTypeId;
#pragma warning restore CS0612 // Type or member is obsolete
            return result.DocumentTypeId;
        }

        /// <summary>
        /// Each of these input getters throws ArgumentException with its own message when its
        /// argument is null, before any classifier is scheduled.
        /// </summary>
        private Document GetDom(ActivityContext context)
        {
            return DocumentObjectModel.Get(context) ?? throw new ArgumentException(UiPath_IntelligentOCR_Activities.MissingDomException);
        }

        private DocumentTaxonomy GetTaxonomy(ActivityContext context)
        {
            return Taxonomy.Get(context) ?? throw new ArgumentException(UiPath_IntelligentOCR_Activities.MissingTaxonomyException);
        }

        private string GetText(ActivityContext context)
        {
            return DocumentText.Get(context) ?? throw new ArgumentException(UiPath_IntelligentOCR_Activities.MissingTextException);
        }

        private string GetOriginalFile(ActivityContext context)
        {
            return DocumentPath.Get(context) ?? throw new ArgumentException(UiPath_IntelligentOCR_Activities.MissingOriginalFilePathException);
        }

        #endregion
    }
}
