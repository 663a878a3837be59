extern alias P084;

using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Enterprise.Tests.P275;
using P084::UiPath.Semantic.Activities.Enums;
using P084::UiPath.Semantic.Activities.Models;
using P084::UiPath.Semantic.Activities.Services;
using P084::UiPath.Semantic.Activities.Services.Contracts;
using UiPath.ClipboardAI.Services;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.UIAutomationNext.API.Enums;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Logger;
using Xunit;

namespace Enterprise.Tests.P400
{
    /// <summary>The matching job (the program's provider over the semantic matching service) and the schema detection job.</summary>
    public class SchemaMatchingAndDetectionTests
    {
        [Fact]
        public async Task The_provider_applies_saved_mappings_and_pastes_a_matching_inferred_from_equal_keys_without_the_mapper()
        {
            var server = new SemanticServer(body => HttpStatusCodeFail);
            var provider = new SchemaMatchingProvider(null, Matching(server), null);
            var source = SchemaMatchingTests.Form("Name", "City");
            var target = SchemaMatchingTests.Form("city", "NAME");

            var saved = provider.MatchSchemas(source, target, new[]
            {
                new SchemaElementMapping { Source = "Name", Target = "city", IsDisabled = true },
                new SchemaElementMapping { Source = "gone", Query = "CITY", Target = "NAME" },
                new SchemaElementMapping { Source = "Name", Target = "zip" },
            });
            var result = await provider.MatchSchemasAsync(new SchemaMatchingRequest { SourceSchema = source, DestinationSchema = target }, CancellationToken.None);

            Assert.Equal(new[] { "City>NAME" }, saved.Mappings.Select(m => m.SourceElement.Key + ">" + m.TargetElement.Key));
            Assert.Equal(SchemaMatchingOrigin.Cached, saved.Origin);
            Assert.False(result.IsUserConfirmationRequested);
            Assert.Same(result.Predicted, result.UserDefined);
            Assert.Equal(new[] { "NAME", "city" }, result.UserDefined.Mappings.Select(m => m.TargetElement.Key));
            Assert.Empty(server.Requests);
        }

        [Fact]
        public async Task A_matching_that_pastes_nothing_or_a_request_for_the_mapper_asks_the_user_unless_mapping_is_skipped()
        {
            var service = Matching(new SemanticServer(body => HttpStatusCodeFail));
            var empty = SchemaMatching.CreateEmptyMatching(SchemaMatchingTests.Form("a"), SchemaMatchingTests.Form("b"));
            var direct = SchemaMatching.CreateDirectMatching(SchemaMatchingTests.Form("a"), SchemaMatchingTests.Form("b"));
            var shown = 0;

            Task<SchemaMatchingResult> Match(SchemaMatching matching, PasteOperationMapperBehavior behavior) => service.MatchSchemasAsync(
                new MatchSchemaRequest { SchemaMatching = matching, MapperBehavior = behavior, ProcessUserConfirmation = m => shown++ }, CancellationToken.None);

            var asked = await Match(empty, PasteOperationMapperBehavior.Default);
            Assert.True(asked.IsUserConfirmationRequested);
            Assert.Null(asked.UserDefined);
            Assert.True((await Match(direct, PasteOperationMapperBehavior.Always)).IsUserConfirmationRequested);
            Assert.False((await Match(empty, PasteOperationMapperBehavior.SkipMapping)).IsUserConfirmationRequested);
            Assert.Equal(2, shown);
        }

        [Fact]
        public async Task Detection_reads_a_browser_page_through_its_DOM_and_turns_a_failing_extractor_into_the_contexts_error()
        {
            var page = new Schema(DetectionType.None, new[] { new SchemaElement("Title") { Value = "Offer" } }, null);
            var failure = new InvalidOperationException("no image");
            var detection = new SchemaDetectionService(new DomExtractor(() => page), null, null, null, null, null, null);
            var data = new IndicateElementData { BrowserType = NBrowserType.Chrome };

            var read = await detection.RunDetectionAsync(new DetectSchemaRequest { IndicateElement = data }, CancellationToken.None);
            var failed = await new SchemaDetectionService(new DomExtractor(() => throw failure), null, null, null, null, null, null)
                .RunDetectionAsync(new DetectSchemaRequest { IndicateElement = data }, CancellationToken.None);
            var prerequisites = await detection.EnsureDetectionPrerequisitesAsync(new IndicateElementData { FilePath = "/tmp/a.txt" }, DetectionType.Pdf, CancellationToken.None);

            Assert.Same(page, read.Schema);
            Assert.Same(data, read.Schema.IndicateElementData);
            Assert.NotNull(read.Schema.DetectionEndTime);
            Assert.Null(failed.Schema);
            Assert.Same(failure, failed.Exception);
            Assert.False(prerequisites.IsSuccess);
        }

        private static readonly System.Net.HttpStatusCode HttpStatusCodeFail = System.Net.HttpStatusCode.ServiceUnavailable;

        private static MatchingService Matching(SemanticServer server) =>
            new MatchingService(new SchemaMatchingService(server, new PersistenceServiceNoImpl(), new TaggedLoggerFactory()), null);

        private sealed class DomExtractor : IDOMExtractorService
        {
            private readonly Func<Schema> _read;

            public DomExtractor(Func<Schema> read) => _read = read;

            public Task<Schema> GetSchemaAsync(ExtractDOMRequest request, CancellationToken token) => Task.FromResult(_read());

            public Task<Schema> GetSchemaAsync(ExtractDOMRequest request, DOMSettings settings, CancellationToken token) => Task.FromResult(_read());
        }
    }
}
