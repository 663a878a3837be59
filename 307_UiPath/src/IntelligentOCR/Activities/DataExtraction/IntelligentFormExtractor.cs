/*
 * Form extractor activity that supplies its own signature detector, a handwriting server caller
 * tagged with its product string, a default endpoint and a license check that does nothing.
 */
using System.Activities;
using System.Threading;
using System.Threading.Tasks;
using UiPath.TorvaVio.ImageProcessing.SignatureDetection;
using UiPath.TorvaVio.Utils.DocumentUnderstandingClient;

using Resources = UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities;

namespace UiPath.IntelligentOCR.Activities.DataExtraction
{
    [LocalizedDisplayName(nameof(Resources.IntelligentFormExtractorDisplayName))]
    [LocalizedDescription(nameof(Resources.IntelligentFormExtractorDescription))]
    public class IntelligentFormExtractor : FormExtractor
    {
        private const string DefaultEndpoint = "https://intelligentforms.example/";
        private SignatureDetector _signatureDetector;

        internal override string Product => "IFE";

        /// <summary>
        /// The detector is created on the first call and reused by later calls on the same activity
        /// instance.
        /// </summary>
        internal override ISignatureDetector CreateSignatureDetectionEngine()
        {
            if (_signatureDetector is null)
                _signatureDetector = new SignatureDetector();

            return _signatureDetector;
        }

        /// <summary>
        /// A null endpoint or key becomes an empty string before the caller is built.
        /// </summary>
        internal override IDocumentUnderstandingServerCaller CreateHandwritingServerCaller(
            string endpoint,
            string apiKey,
            IRequestHandler requestHandler,
            DUServerAuthenticator authenticator) =>
            new DUServerCaller(
                authenticator,
                endpoint ?? string.Empty,
                apiKey ?? string.Empty,
                Product,
                requestHandler);

        /// <summary>
        /// Returns an already completed task, so no check runs, whatever the page count.
        /// </summary>
        internal override Task CheckLicense(
            string endpoint,
            string apiKey,
            int pageCount,
            IRequestHandler requestHandler,
            CancellationToken token) =>
            Task.CompletedTask;

        /// <summary>
        /// This default is used when the workflow sets no endpoint.
        /// </summary>
        public override InArgument<string> Endpoint { get; set; } = DefaultEndpoint;
    }
}
