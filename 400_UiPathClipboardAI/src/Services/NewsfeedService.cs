/*
 * Fetches newsfeed messages by posting, as JSON, the IDs of messages already recorded in user
 * settings to the relative newsfeed endpoint. The response body is then deserialized into a
 * ServerMessage array. The whole exchange runs on the thread pool.
 */
using Newtonsoft.Json;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.ClipboardAI.Services
{
    internal class NewsfeedService : INewsfeedService
    {
        public class NewsfeedRequest
        {
            public int[]? ViewedIds { get; set; }
        }

        private readonly IPersistenceService _persistenceService;
        private readonly IHttpClient _httpClient;

        public NewsfeedService(ISemaHttpClientBuilder clientBuilder, IPersistenceService persistenceService)
        {
            _persistenceService = persistenceService;
            _httpClient = clientBuilder.Create();
        }

        public Task<ServerMessage[]> GetMessagesAsync(CancellationToken token)
        {
            async Task<ServerMessage[]> doWork()
            {
                UserSettings? userSettings = await _persistenceService.GetUserSettingsAsync();

                var request = HttpRequest.CreatePostJson(
                    new NewsfeedRequest { ViewedIds = userSettings?.MessageIds }, 
                    "newsfeed");

                // The token passed to Task.Run only stops the work before it starts; the request
                // itself is sent with CancellationToken.None.
                HttpResponseMessage response = await _httpClient.SendAsync(request, CancellationToken.None);
                response.EnsureSuccessStatusCode();

                string responseBody = await response.Content.ReadAsStringAsync();
                // A JSON body of null deserializes to null, which is returned as is despite the
                // non-nullable return type; a non-success status has already thrown before this
                // point.
                var serverMessages = JsonConvert.DeserializeObject<ServerMessage[]>(responseBody);

                return serverMessages!;
            }

            return Task.Run(doWork, token);
        }
    }
}
