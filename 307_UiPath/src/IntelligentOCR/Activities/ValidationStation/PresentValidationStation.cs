/*
 * Shows a document to a person who reviews its automatic extraction results, then returns the
 * reviewed results. ExecuteAsync reads the file path, taxonomy, document object model and text,
 * each with its own missing-value message. It checks that the bounds of the automatic results
 * match the mapped document, then opens the review UI in a separate process and waits for its
 * answer. The answer carries serialized telemetry, which is tracked with errors only traced. It
 * also carries either the reviewed results or a reason the document was reported as an exception,
 * and that reason is thrown instead of setting the output.
 */
using System;
using System.Activities;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.IntelligentOCR.Activities.Properties;
using UiPath.IntelligentOCR.Activities.Utils;
using UiPath.Shared.Activities;
using UiPath.TorvaVio.OutOfProcessUi.Common.Client;
using UiPath.TorvaVio.Telemetry;
using UiPath.TorvaVio.Telemetry.Events.PresentValidationStation;
using UiPath.TorvaVio.Utils;
using DocumentTaxonomy = UiPath.DocumentProcessing.Contracts.Taxonomy.DocumentTaxonomy;
using SmartResultsMapper = UiPath.TorvaVio.Data.Extraction.ResultsMapper;
using SmartDocumentMapper = UiPath.TorvaVio.Data.DocumentModel.DocumentMapper;
using DataValidator = UiPath.TorvaVio.Data.Extraction.DataValidator;
using ValidationStationResult = UiPath.TorvaVio.ValidationStation.Host.Local.Model.ValidationStationResult;
using static System.Diagnostics.Trace;

namespace UiPath.IntelligentOCR.Activities.ValidationStation
{
    [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.PresentValidationStationDisplayName))]
    [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.PresentValidationStationDescription))]
    public class PresentValidationStation : AsyncTaskCodeActivity
    {

        [LocalizedCategory(nameof(Properties.UiPath_IntelligentOCR_Activities.Input))]
        [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.AutomaticExtractionResultsDisplayName))]
        [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.AutomaticExtractionResultsDescription))]
        public InArgument<ExtractionResult> AutomaticExtractionResults { get; set; }

        [RequiredArgument]
        [LocalizedCategory(nameof(Properties.UiPath_IntelligentOCR_Activities.Input))]
        [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.DocumentObjectModelDisplayName))]
        [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.DocumentObjectModelDescription))]
        public InArgument<Document> DocumentObjectModel { get; set; }

        [RequiredArgument]
        [LocalizedCategory(nameof(Properties.UiPath_IntelligentOCR_Activities.Input))]
        [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.DocumentTextDisplayName))]
        [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.DocumentTextDescription))]
        public InArgument<string> DocumentText { get; set; }

        [RequiredArgument]
        [LocalizedCategory(nameof(Properties.UiPath_IntelligentOCR_Activities.Input))]
        [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.DocumentPathDisplayName))]
        [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.DocumentPathDescription))]
        public InArgument<string> DocumentPath { get; set; }

        [RequiredArgument]
        [LocalizedCategory(nameof(Properties.UiPath_IntelligentOCR_Activities.Input))]
        [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.TaxonomyDisplayName))]
        [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.TaxonomyDescription))]
        public InArgument<DocumentTaxonomy> Taxonomy { get; set; }

        [LocalizedCategory(nameof(Properties.UiPath_IntelligentOCR_Activities.Output))]
        [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.ValidatedExtractionResultsDisplayName))]
        [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.ValidatedExtractionResultsDescription))]
        public OutArgument<ExtractionResult> ValidatedExtractionResults { get; set; }

        /// <summary>
        /// Despite the Task return type, all the work runs synchronously on the calling thread and
        /// the method returns an already completed task. The cancellationToken is not consulted.
        /// </summary>
        protected override internal Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, 
            CancellationToken cancellationToken)
        {
            var telemetryService = TelemetryService.GetInstance(context);
            var filePath = DocumentPath.GetPath(context, Properties.UiPath_IntelligentOCR_Activities.MissingOriginalFilePathException);
            var taxonomy = Taxonomy.Get(context, Properties.UiPath_IntelligentOCR_Activities.MissingTaxonomyException);
            var dom = DocumentObjectModel.Get(context, Properties.UiPath_IntelligentOCR_Activities.MissingDigitizationException);
            var rawText = DocumentText.Get(context, Properties.UiPath_IntelligentOCR_Activities.MissingDigitizationException);
            // Only the bare file name is passed on with the automatic results, without folder or
            // extension; for example, scans/invoice.pdf gives invoice.
            var fileName = Path.GetFileNameWithoutExtension(filePath);
            var automaticResults = AutomaticExtractionResults.GetValueOrEmpty(fileName, context);

            // Both sides are mapped to the TorvaVio models first. Results whose bounds don't match
            // the document stop the activity before any UI is opened.
            if (!DataValidator.AreResultsBoundsMatching(SmartResultsMapper.Map(automaticResults), SmartDocumentMapper.Map(dom)))
                throw new InvalidOperationException(Properties.UiPath_IntelligentOCR_Activities.AutomaticExtractionResultDomMismatch);

            // Blocks until the out-of-process review returns its answer.
            var result = OpenValidationStationOutOfProcess(filePath, rawText, dom, taxonomy, automaticResults);
            // Telemetry is tracked before the outcome is checked, so it is recorded even when the
            // document was reported as an exception.
            TrackTelemetry(telemetryService, result.SerializedTelemetry);

            if (!result.IsDocumentReportedAsException)
            {
                // ValidatedExtractionResults is written only on this path, through the end-context
                // delegate.
                return Task.FromResult<Action<AsyncCodeActivityContext>>(endContext =>
                {
                    ValidatedExtractionResults.Set(endContext, result.ExtractionResult);
                });
            }

            // A document reported as an exception ends the activity with a plain Exception
            // carrying the reason returned with the result, and no output is set.
            throw new System.Exception(result.ReportAsExceptionReason);
        }

        private static ValidationStationResult OpenValidationStationOutOfProcess(string filePath, string rawText, Document dom, DocumentTaxonomy taxonomy, ExtractionResult result)
        {
            // Each call creates its own helper against the current process id and disposes it as
            // soon as the answer has been deserialized.
            using (var outOfProcessUi = OutOfProcessUi.CreateInstance(Process.GetCurrentProcess().Id, 30000))
            {
                // Every input crosses the process boundary as a string: the DOM, taxonomy and
                // results are serialized, and the reply is a single serialized
                // ValidationStationResult.
                var reviewedResult = outOfProcessUi.OpenValidationStation(filePath, rawText, dom.Serialize(), taxonomy.Serialize(), result.Serialize());

                return reviewedResult.DeserializeFromString<ValidationStationResult>();
            }
        }

        private void TrackTelemetry(ITelemetryService telemetryService, string telemetry)
        {
            try
            {
                // Any failure to deserialize or send the event is caught and only traced, so
                // telemetry problems never fail the activity.
                var telemetryEvent = telemetry.DeserializeFromString<PresentVSEvent>();
                telemetryService.TrackEvent(telemetryEvent);
            }
            catch (Exception ex)
            {
                TraceError("Error tracking PresentValidationStation Telemetry. Error is: {0}", ex.ToString());
            }
        }
    }
}
