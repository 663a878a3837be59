using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UiPath.OCR.Core.Model
{
    /// <summary>
    /// Posts a batch of image requests as JSON to the service endpoint, with the API key and the
    /// image size in megapixels as headers, and reads the batch of responses.
    /// </summary>
    public class ImageAnnotatorService
    {
        private static readonly HttpClient s_httpClient = new HttpClient();

        private readonly string _endpoint;
        private readonly string _apiKey;
        private readonly float _imageMegaPixels;

        public ImageAnnotatorService(string endpoint, string apiKey, float imageMegaPixels)
        {
            _endpoint = endpoint;
            _apiKey = apiKey;
            _imageMegaPixels = imageMegaPixels;
        }

        public async Task<IEnumerable<AnnotateImageResponse>> BatchAnnotateImagesAsync(BatchAnnotateImagesRequest request, CancellationToken ct)
        {
            using (var message = new HttpRequestMessage(HttpMethod.Post, _endpoint))
            {
                message.Headers.Add("X-Api-Key", _apiKey ?? string.Empty);
                message.Headers.Add("X-Image-MegaPixels", _imageMegaPixels.ToString(CultureInfo.InvariantCulture));
                message.Content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");

                using (var response = await s_httpClient.SendAsync(message, ct).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return JsonConvert.DeserializeObject<BatchAnnotateImagesResponse>(body)?.Responses;
                }
            }
        }
    }
}
