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
            var server = new SemanticServer(body => new { Responses = Pairs(body).Select(p => new { Result = p["Value"] + "!" + p["Command"] }) });
            var service = new ValueTransformationService(server, new TelemetryServiceNoImpl());
            var transformations = new[]
            {
                new ValueTransformation("a", "shout", value), new ValueTransformation("b", "shout", value), new ValueTransformation("c", " ", "  as is"),
            };

            var result = await service.GetTransformationsAsync(transformations, CancellationToken.None);

            Assert.Equal(new[] { value + "!shout", value + "!shout", "  as is" }, transformations.Select(t => result[t].Result));
            Assert.Equal(1, Pairs(Assert.Single(server.Requests)).Count);
            Assert.Equal("POST transformations", server.Endpoints.Single());
        }

        [Fact]
        public async Task GetTransformations_ServesAnswersFromTheCacheButAsksAgainForThoseThatFailed()
        {
            var good = Guid.NewGuid().ToString("N");
            var bad = Guid.NewGuid().ToString("N");
            var server = new SemanticServer(body => new
            {
                Responses = Pairs(body).Select(p => (string)p["Value"] == bad ? (object)new { err = "unknown command" } : new { Result = "ok" }),
            });
            var service = new ValueTransformationService(server, new TelemetryServiceNoImpl());

            await service.GetTransformationsAsync(new[] { new ValueTransformation("a", "cmd", good), new ValueTransformation("b", "cmd", bad) }, CancellationToken.None);
            var again = await service.GetTransformationsAsync(new[] { new ValueTransformation("a", "cmd", good), new ValueTransformation("b", "cmd", bad) }, CancellationToken.None);

            Assert.Equal(2, server.Requests.Count);
            Assert.Equal(new[] { bad }, Pairs(server.Requests[1]).Select(p => (string)p["Value"]));
            Assert.Equal(new[] { "ok", null }, again.OrderBy(e => e.Key.Key).Select(e => e.Value.Result));
            Assert.Equal("unknown command", again.Single(e => e.Key.Key == "b").Value.Error);
        }

        private static JArray Pairs(JObject body) => (JArray)body["Pairs"];
    }
}
