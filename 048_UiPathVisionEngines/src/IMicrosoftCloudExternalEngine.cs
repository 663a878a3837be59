/*
 * Abstracts the cloud OCR client: it is given an API key once, then recognizes image streams in a
 * given language.
 */
using Microsoft.ProjectOxford.Vision.Contract;
using System.IO;
using System.Threading.Tasks;

namespace UiPath.Vision.Engines
{
    internal interface IMicrosoftCloudExternalEngine
    {
        void Initialize(string apiKey);

        Task<OcrResults> RecognizeTextAsync(Stream image, string language);
    }
}
