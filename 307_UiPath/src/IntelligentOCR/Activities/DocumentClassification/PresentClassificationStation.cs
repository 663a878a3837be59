/*
 * Shows automatic classification results to a user in an out-of-process classification station and
 * returns what comes back. Execute reads the document path, taxonomy, DOM and text, wraps any
 * automatic results in a ClassifierResult, and hands everything serialized to the external UI,
 * whose JSON reply is deserialized back. Timing and result counts go to telemetry before the
 * output is set.
 */
using System;
using System.Activities;
using System.Diagnostics;
using Newtonsoft.Json;
using UiPath.DocumentProcessing.Contracts.Classification;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.IntelligentOCR.Activities.DocumentClassification.Metrics;
using UiPath.IntelligentOCR.Activities.Utils;
using UiPath.TorvaVio.OutOfProcessUi.Common.Client;
using UiPath.TorvaVio.Telemetry;

namespace UiPath.IntelligentOCR.Activities.DocumentClassification
{
    [LocalizedDisplayName("PresentClassificationStationDisplayName")]
    [LocalizedDescription("PresentClassificationStationDescription")]
    public class PresentClassificationStation : CodeActivity
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("AutomaticClassificationResultsDisplayName")]
        [LocalizedDescription("AutomaticClassificationResultsDescription")]
        public InArgument<ClassificationResult[]> AutomaticClassificationResults { get; set; }

        [RequiredArgument]
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("DocumentObjectModelDisplayName")]
        [LocalizedDescription("DocumentObjectModelDescription")]
        public InArgument<Document> DocumentObjectModel { get; set; }

        [RequiredArgument]
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("DocumentTextDisplayName")]
        [LocalizedDescription("DocumentTextDescription")]
        public InArgument<string> DocumentText { get; set; }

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
        [LocalizedDisplayName("ValidatedClassificationResultsDisplayName")]
        [LocalizedDescription("ValidatedClassificationResultsDescription")]
        public OutArgument<ClassificationResult[]> ValidatedClassificationResults { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            // Each required input is read together with the error message to use when it is
            // missing; the DOM and the text share the digitization message.
            var filePath = DocumentPath.GetPath(context, Properties.UiPath_IntelligentOCR_Activities.MissingOriginalFilePathException);
            var taxonomy = Taxonomy.Get(context, Properties.UiPath_IntelligentOCR_Activities.MissingTaxonomyException);
            var dom = DocumentObjectModel.Get(context, Properties.UiPath_IntelligentOCR_Activities.MissingDigitizationException);
            var rawText = DocumentText.Get(context, Properties.UiPath_IntelligentOCR_Activities.MissingDigitizationException);
            // Absent automatic results become an empty array, so the station opens with no
            // preselected classifications and the telemetry input count is 0.
            var result = AutomaticClassificationResults.Get(context) ?? Array.Empty<ClassificationResult>();
            var classifierResult = new ClassifierResult(result);
            var telemetry = TelemetryService.GetInstance(context);

            // Only the out-of-process station call is timed.
            var stopwatch = Stopwatch.StartNew();

            var res = OpenClassificationStationOutOfProcess(filePath, rawText, dom, taxonomy, classifierResult);

            stopwatch.Stop();

            // A null reply is reported as zero validated classifications and raises the
            // null-classifications flag.
            PresentClassificationStationTelemetryService.TrackTelemetry(
                telemetry,
                result.Length,
                res?.Classifications?.Length ?? 0,
                dom.Length,
                res?.Classifications == null,
                stopwatch.ElapsedMilliseconds);

            // A null reply leaves the output null rather than an empty array.
            ValidatedClassificationResults.Set(context, res?.Classifications);
        }

        private static ClassifierResult OpenClassificationStationOutOfProcess(string filePath, string rawText, Document dom, DocumentTaxonomy taxonomy, ClassifierResult result)
        {
            // The controller is bound to the current process id and disposed after its single
            // call.
            using (var uiPathController = OutOfProcessUi.CreateInstance(Process.GetCurrentProcess().Id, 30000))
            {
                // The automatic results travel as JSON, while the DOM and taxonomy use their own
                // Serialize methods.
                var resultString = JsonConvert.SerializeObject(result);
                var outOfProcessResult = uiPathController.OpenClassificationStation(filePath, rawText, dom.Serialize(), taxonomy.Serialize(), resultString);

                // A null reply yields a null result instead of a deserialization attempt.
                if (outOfProcessResult == null)
                {
                    return null;
                }

                return JsonConvert.DeserializeObject<ClassifierResult>(outOfProcessResult);
            }
        }
    }
}
