extern alias P084;

using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using P084::UiPath.DU.Integration.Orchestrator;
using P084::UiPath.IntelligentOCR.Activities.Utils;
using UiPath.TorvaVio.Utils.DocumentUnderstandingClient;
using Xunit;

namespace Enterprise.Tests.P307
{
    /// <summary>An ML skill's requests carry the platform's token; a refused token is renewed once and the request sent again.</summary>
    public class PlatformAuthRequestHandlerTests
    {
        [Fact]
        public async Task HandleRequest_SendsThePlatformTokenAndRetriesOnceWithARenewedTokenWhenRefused()
        {
            var platform = new Platform();
            var sent = new List<(string Token, string Body)>();
            var handler = new PlatformAuthRequestHandler(platform);

            var response = await handler.HandleRequest(new HttpRequestMessage(HttpMethod.Post, "https://skills.example/predict") { Content = new StringContent("{\"document\":1}") },
                async request =>
                {
                    sent.Add((request.Headers.Authorization.Parameter, await request.Content.ReadAsStringAsync()));
                    return new HttpResponseMessage(sent.Count == 1 ? HttpStatusCode.Unauthorized : HttpStatusCode.OK);
                });

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal(new[] { ("token-1", "{\"document\":1}"), ("token-2", "{\"document\":1}") }, sent);
            Assert.Equal(new[] { false, true }, platform.Refreshes);
        }

        [Fact]
        public async Task HandleRequest_ReportsAFailedTokenRequest()
        {
            var handler = new PlatformAuthRequestHandler(new Platform());

            var error = await Assert.ThrowsAsync<DUApiException>(() => handler.HandleRequest(new HttpRequestMessage(HttpMethod.Get, "https://skills.example/"),
                request => Task.FromResult(new HttpResponseMessage(HttpStatusCode.NotImplemented))));

            Assert.Contains("token", error.Message, StringComparison.OrdinalIgnoreCase);
        }

        private sealed class Platform : IAccessProvider
        {
            public List<bool> Refreshes { get; } = new List<bool>();

            public Task<string> GetServiceUrlAsync(string scope) => Task.FromResult<string>(null);

            public Task<string> GetAccessTokenAsync(string scope, bool requestRefreshToken = false)
            {
                Refreshes.Add(requestRefreshToken);
                return Task.FromResult("token-" + Refreshes.Count);
            }
        }
    }
}
