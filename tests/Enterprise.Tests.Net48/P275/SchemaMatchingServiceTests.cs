extern alias P084;

using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using P084::UiPath.Semantic.Activities.Enums;
using P084::UiPath.Semantic.Activities.Models;
using P084::UiPath.Semantic.Activities.Services;
using P084::UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Logger;
using Xunit;

namespace Enterprise.Tests.P275
{
    /// <summary>
    /// Which source field goes into which target field: a stored user matching, an inferred or key based one,
    /// else the semantic server's prediction; and the user's corrections of a prediction kept for next time.
    /// </summary>
    public class SchemaMatchingServiceTests
    {
        [Fact]
        public async Task GetSchemaMatching_AsksTheServerWithBothSidesKeysWhenNothingLocalFits()
        {
            var server = new SemanticServer(body => new { predictions = new[] { new object[] { "Full name", "Name", 0.9 }, new object[] { "Town", "City", 0.7 } } });
            var source = SchemaMatchingTests.Form("Full name", "Town");

            var matching = await Service(server).GetSchemaMatchingAsync(source, SchemaMatchingTests.Form("Name", "City"), null, CancellationToken.None);

            Assert.Equal("POST schemaMatching", server.Endpoints.Single());
            Assert.Equal(new[] { "Full name", "Town" }, server.Requests[0]["sourceKeys"].Select(k => (string)k["key"]));
            Assert.Equal(new[] { "Name", "City" }, server.Requests[0]["destinationKeys"].Select(k => (string)k["key"]));
            Assert.Equal(new[] { "Full name>Name:0.9", "Town>City:0.7" }, matching.Mappings.Select(m => m.SourceElement.Key + ">" + m.TargetElement.Key + ":" + m.Score));
            Assert.Equal(SchemaMatchingOrigin.Server, matching.Origin);
            Assert.Same(source, matching.SourceSchema);
        }

        [Fact]
        public async Task GetSchemaMatching_PairsSingleFieldsAndEqualKeysWithoutTheServer()
        {
            var server = new SemanticServer(body => null);
            var service = Service(server);

            var single = await service.GetSchemaMatchingAsync(SchemaMatchingTests.Form("Full name"), SchemaMatchingTests.Form("Name"), null, CancellationToken.None);
            var byKey = await service.GetSchemaMatchingAsync(SchemaMatchingTests.Form("Name", "City"), SchemaMatchingTests.Form("city", "NAME", "Zip"), null, CancellationToken.None);

            Assert.Equal("Name", single.Mappings.Single().TargetElement.Key);
            Assert.Equal(new[] { "NAME", "city" }, byKey.Mappings.Select(m => m.TargetElement.Key));
            Assert.Empty(server.Requests);
        }

        [Fact]
        public async Task SaveUserSchemaMatching_KeepsOnlyTheUsersCorrectionsOfThePrediction()
        {
            var persistence = new RecordingPersistence();
            var service = new SchemaMatchingService(new SemanticServer(body => null), persistence, new TaggedLoggerFactory());
            var source = SchemaMatchingTests.Form("Full name", "Town");
            var target = SchemaMatchingTests.Form("Name", "City");
            var predicted = SchemaMatching.CreateDirectMatching(source, target);
            var user = SchemaMatching.CreateDirectMatching(source, target);
            user.Mappings[1].TargetElement = null;

            await service.SaveUserSchemaMatching(predicted, SchemaMatching.CreateDirectMatching(source, target));
            await service.SaveUserSchemaMatching(predicted, user);

            var correction = persistence.SavedMappings.Single().Single();
            Assert.Equal(("town", "city", (string)null), (correction.Source, correction.Target, correction.NewTarget));
            Assert.Equal(2, persistence.SavedMatchings);
        }

        private static SchemaMatchingService Service(SemanticServer server) =>
            new SchemaMatchingService(server, new PersistenceServiceNoImpl(), new TaggedLoggerFactory());

        /// <summary>The program's no-op persistence, keeping what the matching service saves.</summary>
        private sealed class RecordingPersistence : PersistenceServiceNoImpl, IPersistenceService
        {
            public List<SourceTargetUserMapping[]> SavedMappings { get; } = new List<SourceTargetUserMapping[]>();

            public int SavedMatchings { get; private set; }

            public new Task<SourceTargetUserMapping[]> SaveUserMappingsAsync(IEnumerable<SourceTargetUserMapping> userMappings)
            {
                SavedMappings.Add(userMappings.ToArray());
                return Task.FromResult(userMappings.ToArray());
            }

            public new Task<string> SaveUserSchemaMatchingAsync(SchemaMatching matching)
            {
                SavedMatchings++;
                return Task.FromResult<string>(null);
            }
        }
    }
}
