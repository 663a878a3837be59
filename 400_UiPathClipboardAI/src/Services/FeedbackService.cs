/*
 * Posts user feedback as JSON to the "feedback" route, using one HTTP client created when the
 * service is built.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.ClipboardAI.Services
{
    internal class FeedbackService : IFeedbackService
    {
        private readonly IHttpClient _httpClient;

        public FeedbackService(ISemaHttpClientBuilder clientBuilder)
        {
            _httpClient = clientBuilder.Create();
        }
        
        public Task SendFeedbackAsync(FeedbackRequest request, CancellationToken token)
        {
            // The token can only stop the work before it starts; the send itself uses
            // CancellationToken.None. A non-success status throws and faults the returned task.
            return Task.Run(async () =>
            {
                var requestMessage = HttpRequest.CreatePostJson(request, "feedback");
                var response = await _httpClient.SendAsync(requestMessage, CancellationToken.None);
                response.EnsureSuccessStatusCode();
            }, token);
        }
    }
}
