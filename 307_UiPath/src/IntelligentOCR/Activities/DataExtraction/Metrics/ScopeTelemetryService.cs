/*
 * Builds one telemetry event summarizing a data extraction scope run and sends it through the
 * supplied telemetry service. TrackScopeMetrics delegates construction to CreateScopeEvent, which
 * pairs each extractor result with the field metrics at the same index and resolves each
 * extractor's type name through its original position. It also counts taxonomy fields per field
 * type. Any exception raised while building or sending the event is caught and written to the
 * trace log, so the caller never sees a telemetry failure.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using UiPath.DocumentProcessing.Contracts.DataExtraction;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.TorvaVio.Telemetry;
using UiPath.TorvaVio.Telemetry.Events;
using UiPath.TorvaVio.Telemetry.Events.DataExtractionScope;

namespace UiPath.IntelligentOCR.Activities.DataExtraction.Metrics {
    internal static class ScopeTelemetryService {
        public static void TrackScopeMetrics(
            Collection<IExtractorActivity> extractors,
            Field[] taxonomyFields,
            ResultsDocumentBounds documentBounds,
            ExecuteExtractorResult[] extractionTasksResults,
            PartialScopeMetrics[] fieldMetrics,
            ITelemetryService telemetryService,
            long scopeRunMilliseconds,
            string formatValueException) {
            // The catch covers both building and sending the event, so a bad input (such as a
            // short metrics array) drops only the event, not the scope run.
            try {
                RunDataExtractionScopeEvent dataExtractionScopeEvent = CreateScopeEvent(
                    extractors, 
                    taxonomyFields, 
                    documentBounds, 
                    extractionTasksResults, 
                    fieldMetrics, 
                    scopeRunMilliseconds, 
                    formatValueException);

                telemetryService.TrackEvent(dataExtractionScopeEvent);
            } catch (Exception e) {
                Trace.TraceError(
                    "Error tracking DataExtractionScope metrics. Error is: {0}",
                    e.ToString());
            }
        }

        private static RunDataExtractionScopeEvent CreateScopeEvent(
            Collection<IExtractorActivity> extractors, 
            Field[] taxonomyFields, 
            ResultsDocumentBounds documentBounds, 
            ExecuteExtractorResult[] extractionTasksResults, 
            PartialScopeMetrics[] fieldMetrics, 
            long scopeRunMilliseconds,
            string formatValueException) {
            List<RunExtractorMetrics> extractorsRunMetrics = new List<RunExtractorMetrics>(extractionTasksResults.Length);
            // fieldMetrics[i] must describe the same extractor run as extractionTasksResults[i];
            // both arrays are read by the same index.
            for (int i = 0; i < extractionTasksResults.Length; ++i) {
                ExecuteExtractorResult extractionResult = extractionTasksResults[i];
                extractorsRunMetrics.Add(
                    new RunExtractorMetrics(
                        GetExtractorClassName(extractionResult, extractors),
                        extractionResult.ExtractionTimeMilliseconds,
                        fieldMetrics[i].ExtractedSimpleValuesCount,
                        fieldMetrics[i].ExtractedTableValuesCount,
                        extractionResult.RequestedFields.Length,
                        fieldMetrics[i].TableFieldMetrics));
            }

            // Fields are counted per type name; for example, types Text, Text, Date give ("Text",
            // 2) and ("Date", 1), in order of first appearance.
            IEnumerable<TaxonomyFieldMetrics> taxonomyFieldsMetrics = taxonomyFields
                .GroupBy(field => Enum.GetName(typeof(FieldType), field.Type))
                .Select(group => new TaxonomyFieldMetrics(group.Key, group.Count()));

            // This counts results received, which can differ from the number of configured
            // extractors.
            int overallExtractingTasks = extractorsRunMetrics.Count;
            int overallTaxonomyFields = taxonomyFields.Length;

            return new RunDataExtractionScopeEvent(
                overallExtractingTasks,
                documentBounds.PageCount,
                overallTaxonomyFields,
                scopeRunMilliseconds,
                extractorsRunMetrics.ToArray(),
                taxonomyFieldsMetrics.ToArray(),
                formatValueException);
        }

        private static string GetExtractorClassName(ExecuteExtractorResult extractionResult, Collection<IExtractorActivity> extractors) {
            // Results may arrive in a different order than the extractors, so this stored index
            // maps each result back to its activity.
            int originalOrderIndex = extractionResult.OriginalExtractorOrder;
            // GetType gives the runtime type of the activity instance, not the declared interface.
            return extractors[originalOrderIndex].GetType().FullName;
        }
    }
}
