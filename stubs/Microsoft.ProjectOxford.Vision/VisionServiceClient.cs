// Stand-in for the retired vision service client library: the OCR call, handed on to the served
// Computer Vision client.
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Azure.CognitiveServices.Vision.ComputerVision;
using Microsoft.Azure.CognitiveServices.Vision.ComputerVision.Models;
using Microsoft.ProjectOxford.Vision.Contract;

namespace Microsoft.ProjectOxford.Vision
{
    public class VisionServiceClient
    {
        private const string DefaultApiRoot = "https://westus.api.cognitive.microsoft.com";

        private readonly ComputerVisionClient _client;

        public VisionServiceClient(string subscriptionKey)
        {
            _client = new ComputerVisionClient(new ApiKeyServiceClientCredentials(subscriptionKey)) { Endpoint = DefaultApiRoot };
        }

        /// <summary>Printed-text OCR of the image; "unk" as the language lets the service detect it.</summary>
        public async Task<OcrResults> RecognizeTextAsync(Stream imageStream, string languageCode = "unk", bool detectOrientation = true)
        {
            var language = string.IsNullOrEmpty(languageCode) ? OcrLanguages.Unk : (OcrLanguages)System.Enum.Parse(typeof(OcrLanguages), languageCode, true);
            var result = await _client.RecognizePrintedTextInStreamAsync(detectOrientation, imageStream, language).ConfigureAwait(false);
            return new OcrResults
            {
                Language = result.Language,
                TextAngle = result.TextAngle,
                Orientation = result.Orientation,
                Regions = result.Regions?.Select(r => new Contract.Region
                {
                    Rectangle = Contract.Rect.Parse(r.BoundingBox),
                    Lines = r.Lines?.Select(l => new Contract.Line
                    {
                        Rectangle = Contract.Rect.Parse(l.BoundingBox),
                        Words = l.Words?.Select(w => new Contract.Word { Text = w.Text, Rectangle = Contract.Rect.Parse(w.BoundingBox) }).ToArray(),
                    }).ToArray(),
                }).ToArray(),
            };
        }
    }
}
