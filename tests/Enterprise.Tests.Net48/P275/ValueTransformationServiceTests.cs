extern alias P084;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using P084::UiPath.Semantic.Activities.Models;
using P084::UiPath.Semantic.Activities.Services;
using P084::UiPath.Semantic.Activities.Services.Contracts;
using Xunit;

namespace Enterprise.Tests.P275
{
    /// <summary>Value transformations (a command such as "upper case" applied to a value) asked of the semantic server in one batch.</summary>
    public class ValueTransformationServiceTests
    {
        [Fact]
        public async Task GetTransformations_AsksOnceForEachDistinctPairAndKeepsValuesWithoutCommandAsTheyAre()
        {
            var value = Guid.NewGuid().ToString("N");
            var server = new SemanticServer(pairs => pairs.Select(p => new { Result = p["Value"] + "!" + p["Command"] }));
            var service = new ValueTransformationService(server, new TelemetryServiceNoImpl());
            var transformations = new[]
            {
                new ValueTransformation("a", "shout", value), new ValueTransformation("b", "shout", value), new ValueTransformation("c", " ", "  as is"),
            };

            var result = await service.GetTransformationsAsync(transformations, CancellationToken.None);

            Assert.Equal(new[] { value + "!shout", value + "!shout", "  as is" }, transformations.Select(t => result[t].Result));
            Assert.Equal(1, Assert.Single(server.Requests).Count);
            Assert.Equal("transformations", server.Endpoints.Single());
        }

        [Fact]
        public async Task GetTransformations_ServesAnswersFromTheCacheButAsksAgainForThoseThatFailed()
        {
            var good = Guid.NewGuid().ToString("N");
            var bad = Guid.NewGuid().ToString("N");
            var server = new SemanticServer(pairs => pairs.Select(p => (string)p["Value"] == bad
                ? (object)new { err = "unknown command" } : new { Result = "ok" }));
            var service = new ValueTransformationService(server, new TelemetryServiceNoImpl());

            await service.GetTransformationsAsync(new[] { new ValueTransformation("a", "cmd", good), new ValueTransformation("b", "cmd", bad) }, CancellationToken.None);
            var again = await service.GetTransformationsAsync(new[] { new ValueTransformation("a", "cmd", good), new ValueTransformation("b", "cmd", bad) }, CancellationToken.None);

            Assert.Equal(2, server.Requests.Count);
            Assert.Equal(new[] { bad }, server.Requests[1].Select(p => (string)p["Value"]));
            Assert.Equal(new[] { "ok", null }, again.OrderBy(e => e.Key.Key).Select(e => e.Value.Result));
            Assert.Equal("unknown command", again.Single(e => e.Key.Key == "b").Value.Error);
        }

        /// <summary>The semantic server's client: answers each POST of pairs with the responses that the test gives.</summary>
        internal sealed class SemanticServer : IHttpClientBuilder, IHttpClient
        {
            private readonly Func<JArray, IEnumerable<object>> _answer;

            public SemanticServer(Func<JArray, IEnumerable<object>> answer) => _answer = answer;

            public List<JArray> Requests { get; } = new List<JArray>();

            public List<string> Endpoints { get; } = new List<string>();

            public string SemanticProxyServer => "http://127.0.0.1/";

            public bool RequiresAuthentication { get; set; }

            public IHttpClient Create(string name) => this;

            public IHttpClient CreateTransient(string name) => this;

            public Dictionary<string, string> GetDefaultRequestHeaders() => new Dictionary<string, string>();

            public void SetOperationId(string id)
            {
            }

            public void SetBuildVersion(string buildVersion)
            {
            }

            public void SetConsumer(string consumer)
            {
            }

            public string GetOperationId() => null;

            public string GetSessionId() => null;

            public Task<string> GetAuthorizationHeaderValueAsync() => Task.FromResult<string>(null);

            public async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var pairs = (JArray)JObject.Parse(await request.Content.ReadAsStringAsync())["Pairs"];
                Requests.Add(pairs);
                Endpoints.Add(request.RequestUri.OriginalString);
                var body = new JObject { ["Responses"] = JArray.FromObject(_answer(pairs).ToArray()) };
                return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(body.ToString(), Encoding.UTF8, "application/json") };
            }

            public Task<Stream> GetStreamAsync(string requestUri) => throw new NotSupportedException();

            public void Dispose()
            {
            }
        }
    }
}
