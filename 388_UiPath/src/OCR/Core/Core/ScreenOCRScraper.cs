/*
 * Holds the endpoint and API key read from serialized engine options, and sends an image with its
 * OCR options to a separate host process for scraping.
 */
using Newtonsoft.Json;
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using UiPath.Vision;
using UiPath.Vision.OCR;
using UiPath.Vision.OCR.Engine;
using UiPath.Vision.Core.OCR;
using UiPath.Vision.Hosting;


namespace UiPath.OCR.Core.Core
{
    [DataContract]
    public class ScreenOCROptions : BaseEngineOptions
    {
        [DataMember]
        public string Endpoint { get; set; }

        [DataMember]
        public string ApiKey { get; set; }
    }

    public static class ScreenOCRScraper
    {
        public static async Task<OCROutput> ScrapeOCRAsync(Image image, OCROptions options, CancellationToken cancellationToken)
        {

            // The input is disposed only after the awaited scrape finishes, so it stays valid for
            // the whole call.
            using (var ocrInput = new OCRInput(image, options))
            {
                return await s_visionClient.ScrapeAsync(ocrInput, cancellationToken).ConfigureAwait(false);
            }
        }

        private const string ServiceHostProcess = "UiPath.OCR.Host32.exe";
        /// <summary>
        /// Created once when the class is first used and shared by every call, all of which talk to
        /// the host process named above.
        /// </summary>
        private static readonly VisionClient s_visionClient = new VisionClient(new LocalHostClient(ServiceHostProcess));
    }
}
