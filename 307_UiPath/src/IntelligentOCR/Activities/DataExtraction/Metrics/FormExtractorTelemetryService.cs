/*
 * Reports one form-extraction run to a telemetry service and defines a holder for per-extractor
 * metrics. TrackTelemetry reduces the handwritten field counts to one average, maps the edition
 * flag to one of two fixed strings, and sends a FormExtractorEvent with the page and signature
 * counts. The whole body sits in a try, so any failure inside it, including a null result, is
 * traced instead of reaching the caller. PartialScopeMetrics only carries values fixed at
 * construction.
 */
using System;
using System.Linq;
using UiPath.TorvaVio.PositionBasedExtraction.OutCome;
using UiPath.TorvaVio.Telemetry;
using UiPath.TorvaVio.Telemetry.Events.FormExtractor;

namespace UiPath.IntelligentOCR.Activities.DataExtraction.Metrics
{
    internal static class FormExtractorTelemetryService
    {
        private const string EnterpriseEdition = "enterprise";
        private const string CommunityEdition = "community";

        public static void TrackTelemetry(ITelemetryService telemetryService, string className, string endpoint, bool isEnterpriseEdition, DocumentExtractionResult extractionResult)
        {
            try
            {
                // Entries with a zero count are dropped so they don't pull the average down:
                // counts {0, 3, 5} give 4, not 2.67.
                var nonZeroHandwrittenFieldsValues = extractionResult.HandwrittenFieldCount.Values.Where(value => value > 0);

                // With no non-zero entry, Average would throw on an empty sequence, so the result
                // falls back to 0.
                var averageHandwrittenFieldsPerPage = nonZeroHandwrittenFieldsValues.Any()
                    ? nonZeroHandwrittenFieldsValues.Average()
                    : 0;

                var evt = new FormExtractorEvent(className, UiPath.TorvaVio.Telemetry.TelemetryService.CleanUrl(endpoint),
                                                 extractionResult.NbOfPagesProcessedForExtraction,
                                                 isEnterpriseEdition ? EnterpriseEdition : CommunityEdition,
                                                 averageHandwrittenFieldsPerPage,
                                                 extractionResult.SignatureFieldCount);

                telemetryService.TrackEvent(evt);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("Error tracking form extractor activity telemetry. Error is {0}", ex.ToString());
            }
        }
    }

    internal class PartialScopeMetrics
    {
        public PartialScopeMetrics(int extractorIndex, int simpleValuesCount, int tableValuesCount, System.Collections.Generic.List<UiPath.TorvaVio.Telemetry.Events.TableFieldMetrics> tableFieldMetrics)
        {
            ExtractorIndex = extractorIndex;
            ExtractedSimpleValuesCount = simpleValuesCount;
            ExtractedTableValuesCount = tableValuesCount;
            // The list is stored by reference as passed, not copied.
            TableFieldMetrics = tableFieldMetrics;
        }

        public int ExtractorIndex { get; private set; }
        
        public int ExtractedSimpleValuesCount { get; private set; }

        public int ExtractedTableValuesCount { get; private set; }

        public System.Collections.Generic.List<UiPath.TorvaVio.Telemetry.Events.TableFieldMetrics> TableFieldMetrics { get; private set; }
    }
}
