/*
 * Wraps the cloud vision client behind the engine interface; Initialize must run before
 * RecognizeTextAsync, since the client stays null until then.
 */
using Microsoft.ProjectOxford.Vision;
using Microsoft.ProjectOxford.Vision.Contract;
using System;
using System.IO;
using System.Threading.Tasks;

namespace UiPath.Vision.Engines
{
    internal class MicrosoftCloudExternalEngine : IMicrosoftCloudExternalEngine
    {
        private VisionServiceClient _client;

        public void Initialize(string apiKey)
        {
            _client = new VisionServiceClient(apiKey);
        }

        public async Task<OcrResults> RecognizeTextAsync(Stream image, string language)
        {
            return await _client.RecognizeTextAsync(image, language, true);
        }
    }
}
