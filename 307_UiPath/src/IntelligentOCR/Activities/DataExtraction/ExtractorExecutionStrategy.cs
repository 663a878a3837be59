/*
 * Runs a set of extractor activities over one document in successive batches and gathers one
 * result per extractor. Execute creates a pending task and a capability set for each extractor,
 * then schedules a first batch in which no two extractors share an original taxonomy field. The
 * completion and fault callbacks count the current batch down, and the callback that ends a batch
 * removes already extracted fields from the remaining extractors and schedules the next batch. The
 * awaited array completes once every extractor's task is set, either with a result or with null
 * for extractors that faulted or were left with no fields.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts.DataExtraction;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.IntelligentOCR.Activities.DataExtraction.Capabilities;
using UiPath.IntelligentOCR.Activities.DataExtraction.ExtractionResults;
using UiPath.IntelligentOCR.Activities.DataExtraction.TaxonomyMappings;
using UiPath.IntelligentOCR.Activities.DataExtraction.Validation;
using UiPath.TorvaVio.Utils;

namespace UiPath.IntelligentOCR.Activities.DataExtraction
{
    internal class ExtractorExecutionStrategy : IExtractorExecutionStrategy
    {
        private readonly IExtractorScheduler _extractorScheduler;
        private readonly Collection<IExtractorActivity> _extractors;
        private readonly string _documentTypeId;
        private readonly DocumentTaxonomy _taxonomy;
        private readonly ExtractorTaxonomyConfiguration _taxonomyConfiguration;
        private readonly DocumentType _taxonomyDocType;
        private readonly ResultsDocumentBounds _bounds;
        private readonly string _documentText;
        private readonly Document _dom;
        private readonly string _originalFilePath;

        /// <summary>
        /// Holds one entry per extractor, added by Execute. Every other method looks extractors up
        /// here, so calling Execute twice on one instance throws on the duplicate keys.
        /// </summary>
        private readonly Dictionary<IExtractorActivity, ExtractorScheduleInfo> _extractorsScheduleInfo = new Dictionary<IExtractorActivity, ExtractorScheduleInfo>();

        /// <summary>
        /// Guards the batch countdown, because the completion and fault callbacks of one batch both
        /// decrement it.
        /// </summary>
        private static readonly object s_lock = new object();
        /// <summary>
        /// Counts the extractors in the running batch that have not reported yet; the callback that
        /// takes it to zero schedules the next batch.
        /// </summary>
        private int _currentBatchCount;

        public ExtractorExecutionStrategy(
            IExtractorScheduler extractorScheduler, 
            Collection<IExtractorActivity> extractors, 
            string documentTypeId,
            DocumentTaxonomy taxonomy,
            ExtractorTaxonomyConfiguration taxonomyConfiguration,
            DocumentType taxonomyDocType,
            ResultsDocumentBounds bounds,
            string documentText, 
            Document dom,
            string originalFilePath)
        {
            // Only the scheduler, extractors, id and taxonomy objects are checked. Bounds,
            // document text, DOM and file path may be null and are handed unchanged to the
            // scheduler for each extractor.
            Check.NotNull(extractorScheduler, nameof(extractorScheduler));
            Check.NotNull(extractors, nameof(extractors));
            Check.NotEmpty(documentTypeId, nameof(documentTypeId));
            Check.NotNull(taxonomy, nameof(taxonomy));
            Check.NotNull(taxonomyConfiguration, nameof(taxonomyConfiguration));
            Check.NotNull(taxonomyDocType, nameof(taxonomyDocType));

            _extractorScheduler = extractorScheduler;
            _extractors = extractors;
            _documentTypeId = documentTypeId;
            _taxonomy = taxonomy;
            _taxonomyConfiguration = taxonomyConfiguration;
            _taxonomyDocType = taxonomyDocType;
            _bounds = bounds;
            _documentText = documentText;
            _dom = dom;
            _originalFilePath = originalFilePath;
        }

        public async Task<ExecuteExtractorResult[]> Execute(NativeActivityContext context)
        {
            // Every extractor must be registered before the first batch, since scheduling and
            // filtering look up each one in the dictionary.
            foreach (IExtractorActivity extractor in _extractors)
            {
                TaskCompletionSource<ExecuteExtractorResult> taskCompletionSource =
                    new TaskCompletionSource<ExecuteExtractorResult>();
                // Capabilities hold the fields this extractor is asked for; UpdateExtractors later
                // overwrites Fields on this same object.
                ExtractorDocumentType capabilities = CapabilitiesProvider.GetCapabilities(extractor.PersistenceId, _documentTypeId, _taxonomy, _taxonomyConfiguration);

                _extractorsScheduleInfo.Add(extractor, new ExtractorScheduleInfo(taskCompletionSource, capabilities));
            }

            // The first batch starts with no extracted fields, so no field is filtered yet.
            ScheduleNextExtractors(context, new List<string>());

            // Completes when every task is set. Entries are null for faulted or emptied
            // extractors, and OriginalExtractorOrder in each non-null entry gives the extractor's
            // position in the input collection.
            return await Task.WhenAll(_extractorsScheduleInfo.Select(t => t.Value.TaskCompletionSource.Task));
        }

        /// <summary>
        /// Schedules next available batch of extractors to be executed.
        /// </summary>
        /// <param name="context">NativeActivityContext received from the caller</param>
        /// <param name="extractedFields">List of fields from the extractors result</param>
        private void ScheduleNextExtractors(NativeActivityContext context, List<string> extractedFields)
        {
            // This runs before the first batch and after a batch has fully reported, when every
            // scheduled extractor's task is already set, so incomplete tasks mark the extractors
            // still waiting.
            IExtractorActivity[] notScheduledExtractors = _extractors
                .Where(e => !_extractorsScheduleInfo[e].TaskCompletionSource.Task.IsCompleted).ToArray();
            IExtractorActivity[] extractors = UpdateExtractors(extractedFields, notScheduledExtractors);
            IExtractorActivity[] availableExtractors = GetNextAvailableExtractors(extractors);

            // An empty array still resets the batch count to zero and schedules nothing, which
            // ends the chain.
            ScheduleExtractors(context, availableExtractors);
        }

        /// <summary>
        /// Schedules array of extractors in context
        /// </summary>
        /// <param name="context">NativeActivityContext received from the caller</param>
        /// <param name="extractors">List of extractors that should be executed</param>
        private void ScheduleExtractors(NativeActivityContext context, IExtractorActivity[] extractors)
        {
            lock (s_lock)
            {
                // The count is set before any extractor is scheduled, so callbacks arriving during
                // the loop count down from the full batch size.
                _currentBatchCount = extractors.Length;
            }

            foreach (IExtractorActivity activity in extractors)
            {
                ExtractorScheduleInfo scheduleInfo = _extractorsScheduleInfo[activity];

                // Each extractor's taxonomy configuration is checked just before it is scheduled.
                // An invalid one throws ArgumentException with the validator's message, and the
                // loop stops there.
                if (!TaxonomyConfigurationValidator.IsValid(_taxonomyConfiguration, activity.PersistenceId, _taxonomyDocType, out string message))
                {
                    throw new ArgumentException(message);
                }

                // Timing starts just before scheduling and stops in SetResult;
                // GetExecuteExtractorResult reads the elapsed time while the stopwatch still runs.
                scheduleInfo.Stopwatch.Start();
                _extractorScheduler.ScheduleExtractor(
                    context,
                    activity,
                    _extractorsScheduleInfo[activity].Capabilities,
                    _bounds,
                    _documentText,
                    _dom,
                    _originalFilePath,
                    OnCompleted,
                    OnFaulted);
            }
        }

        /// <summary>
        /// Updates extractors that have not been scheduled for execution by filtering unnecessary extraction fields.
        /// </summary>
        /// <param name="extractedFields">List of fields from the extractors' results</param>
        /// <param name="notScheduledExtractors">List of extractors that have not been scheduled for execution</param>
        private IExtractorActivity[] UpdateExtractors(List<string> extractedFields, IExtractorActivity[] notScheduledExtractors)
        {
            // Example: an extractor asked for total and date keeps only date after a batch that
            // extracted total.
            foreach (IExtractorActivity extractor in notScheduledExtractors)
            {
                ExtractorScheduleInfo scheduleInfo = _extractorsScheduleInfo[extractor];
                scheduleInfo.Capabilities.Fields = FilterFields(extractor.PersistenceId, scheduleInfo.Capabilities.Fields, extractedFields).ToArray();

                // handle the case where we extract everything - can't finish an extractionTasks without result being set
                if (!scheduleInfo.Capabilities.Fields.Any())
                {
                    // Its task completes with null, as it does for a faulted extractor.
                    SetResult(extractor, null);
                }
            }

            // Only extractors that still have fields go on to batch selection.
            return notScheduledExtractors
                .Where(e => _extractorsScheduleInfo[e].Capabilities.Fields.Any())
                .ToArray();
        }

        /// <summary>
        /// Returns an array of extractors that have no required fields in common.
        /// </summary>
        /// <param name="extractors">List of extractors from which to determine available extractors</param>
        private IExtractorActivity[] GetNextAvailableExtractors(IExtractorActivity[] extractors)
        {
            // With no candidates, the empty array makes ScheduleExtractors schedule nothing.
            if (!extractors.Any())
            {
                return new IExtractorActivity[0];
            }

            // get a list of original taxonomy fields for each extractor
            Dictionary<string, IExtractorActivity> extractorsByPersistenceId = extractors.ToDictionary(e => e.PersistenceId, e => e);
            // The candidate map built above throws on duplicate persistence ids. This map records
            // the first extractor that claims each original field, and any later claim removes
            // both claimants from the candidates.
            Dictionary<string, IExtractorActivity> fieldExtractorMapping = new Dictionary<string, IExtractorActivity>();

            foreach (IExtractorActivity extractor in extractors)
            {
                // Example: A needs x and y, B needs y and C needs z. A claims y first and B claims
                // it next, so both are removed and only C is returned, while A and B wait for a
                // later batch. The map keeps A as owner of y, so a third extractor needing y is
                // removed too.
                foreach (string fieldId in GetOriginalTaxonomyFieldIds(extractor))
                {
                    if (!fieldExtractorMapping.ContainsKey(fieldId))
                    {
                        fieldExtractorMapping.Add(fieldId, extractor);
                    }
                    else
                    {
                        extractorsByPersistenceId.Remove(extractor.PersistenceId);
                        extractorsByPersistenceId.Remove(fieldExtractorMapping[fieldId].PersistenceId);
                    }
                }
            }

            // if at this point there are no extractors available we are in a deadlock state
            if (!extractorsByPersistenceId.Any())
            {
                // Example: A and B both need x, so both are removed. A, first in the array, runs
                // alone, and B is reconsidered after A finishes, with x filtered out if A
                // extracted it.
                return new[] { extractors.First() };
            }

            return extractorsByPersistenceId.Select(pair => pair.Value).ToArray();
        }

        private void OnFaulted(FaultedEventArgs e)
        {
            // A fault ends this extractor with a null result, so Execute's WhenAll still
            // completes.
            SetResult(e.ExtractorActivity, null);

            lock (s_lock)
            {
                _currentBatchCount--;
                if (_currentBatchCount > 0)
                {
                    return;
                }
            }

            // The last callback of a batch schedules the next one. After a fault no extracted
            // fields are passed, so the remaining extractors keep all their fields.
            // NativeActivityFaultContext derives from NativeActivityContext, so it can be used for
            // scheduling.
            ScheduleNextExtractors(e.FaultContext, new List<string>());
        }

        private void OnCompleted(CompletedEventArgs e)
        {
            // Field ids are taken from the processed result, after id mappings are restored and
            // low-confidence points are removed.
            ExecuteExtractorResult result = GetExecuteExtractorResult(e.ExtractorActivity, e.Result);

            List<string> extractorFields = result.Result.DataPoints.Select(er => er.FieldId).ToList();
            SetResult(e.ExtractorActivity, result);

            lock (s_lock)
            {
                _currentBatchCount--;
                if (_currentBatchCount > 0)
                {
                    return;
                }
            }

            // Only the fields of the extractor whose callback ends the batch are passed on for
            // filtering.
            ScheduleNextExtractors(e.Context, extractorFields);
        }

        private void SetResult(IExtractorActivity activity, ExecuteExtractorResult result)
        {
            ExtractorScheduleInfo scheduleInfo = _extractorsScheduleInfo[activity];
            scheduleInfo.Stopwatch.Stop();
            // TrySetResult ignores a second result for the same extractor instead of throwing, so
            // the first result stands.
            scheduleInfo.TaskCompletionSource.TrySetResult(result);
        }

        private IEnumerable<Field> FilterFields(string persistenceId, Field[] fields, List<string> fieldsToFilter)
        {
            // A field is dropped if either its mapped original taxonomy id or its own extractor id
            // was already extracted. For unmapped fields the mapped id is null, so only the raw id
            // is compared.
            return fields.Where(f => !fieldsToFilter.Contains(GetOriginalTaxonomyFieldId(persistenceId, f.FieldId)) && !fieldsToFilter.Contains(f.FieldId));
        }

        private IEnumerable<string> GetOriginalTaxonomyFieldIds(IExtractorActivity extractor)
        {
            // Unmapped fields yield null or empty ids and are skipped, so they never cause a
            // conflict between extractors.
            return _extractorsScheduleInfo[extractor].Capabilities.Fields
                .Select(f => GetOriginalTaxonomyFieldId(extractor.PersistenceId, f.FieldId))
                .Where(f => !string.IsNullOrEmpty(f));
        }

        private string GetOriginalTaxonomyFieldId(string persistenceId, string extractorFieldId)
        {
            // add quotes because DU take into account taxonomy field ids as string value,
            // e.g. extractorFieldId = extrFieldId means taxonomy field id = "extrFieldId"
            string formattedExtractorFieldId = $"\"{extractorFieldId}\"";

            // A mapping matches by the quoted extractor id, or, when it has ShouldExtract and no
            // extractor id, by its original id. For example, field total matches
            // ExtractorTaxonomyFieldId "total" with quotes, or such a mapping whose
            // OriginalTaxonomyFieldId is total. SingleOrDefault throws if more than one mapping
            // matches.
            KeyValuePair<string, ExtractorTaxonomyFieldMapping> mapping = _taxonomyConfiguration.TaxonomyMappings[persistenceId].DocumentTypeMappings[_documentTypeId].FieldMappings
                .SingleOrDefault(kv => kv.Value.ExtractorTaxonomyFieldId == formattedExtractorFieldId ||
                                       kv.Value.ShouldExtract &&
                                       string.IsNullOrEmpty(kv.Value.ExtractorTaxonomyFieldId) &&
                                       kv.Value.OriginalTaxonomyFieldId == extractorFieldId);

            // No match gives a default pair whose Value is null, so the method returns null.
            return mapping.Value?.OriginalTaxonomyFieldId;
        }

        private ExecuteExtractorResult GetExecuteExtractorResult(IExtractorActivity extractor, ExtractorResult extractorResult)
        {
            // These are the capability fields as narrowed by earlier batches, not the original
            // request.
            Field[] requestedFields = _extractorsScheduleInfo[extractor].Capabilities.Fields;
            Field[] taxonomyFields = _taxonomy.GetFields(_documentTypeId);
            // A null extractor result is treated as having no data points and no payload.
            LinkedList<ResultsDataPoint> dataPoints = new LinkedList<ResultsDataPoint>(extractorResult?.DataPoints ?? new ResultsDataPoint[0]);
            // Failed validation throws ArgumentException with the processor's message.
            if (!ExtractionResultsProcessor.ValidateResults(extractor.GetType().Name, requestedFields, dataPoints, out string message))
            {
                throw new ArgumentException(message);
            }

            // Rewrites and prunes the data points in the linked list before they are copied into
            // the result.
            ExtractionResultsProcessor.RestoreIdMappingsAndRemoveLowConfidenceResults(dataPoints, extractor.PersistenceId, _documentTypeId, _taxonomyConfiguration, taxonomyFields);
            // With no alias configured, TryGetValue leaves extractorAlias null.
            _taxonomyConfiguration.ExtractorsAliases.TryGetValue(extractor.PersistenceId, out string extractorAlias);

            return new ExecuteExtractorResult {
                OriginalExtractorOrder = _extractors.IndexOf(extractor),
                RequestedFields = requestedFields, 
                Result = new ExtractorResult(dataPoints.ToArray(), extractorResult?.Payload), 
                Alias = extractorAlias,
                ExtractionTimeMilliseconds = _extractorsScheduleInfo[extractor].Stopwatch.ElapsedMilliseconds
            };
        }
    }
}
