extern alias P084;

using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Enterprise.Tests.P275;
using Moq;
using P084::UiPath.Semantic.Activities.Enums;
using P084::UiPath.Semantic.Activities.Models;
using P084::UiPath.Semantic.Activities.Services;
using P084::UiPath.Semantic.Activities.Services.Contracts;
using UiPath.ClipboardAI.Services;
using UiPath.UIAutomationNext.Contracts;
using Xunit;

namespace Enterprise.Tests.P400
{
    /// <summary>
    /// The paste jobs that the program registers (a source row's mappings, the paste through the driver, the document
    /// names of a source, the active window of a node) and the account's marketing consent.
    /// </summary>
    public class PasteAndAccountServicesTests
    {
        [Fact]
        public async Task A_row_takes_its_table_cells_and_keeps_plain_fields_and_only_a_matching_with_values_is_pasted()
        {
            var orders = new SchemaElementTable("Orders");
            orders.AddRow(new SchemaElementRow(new[] { new SchemaElementCell("Item") { Value = "pen" } }));
            orders.AddRow(new SchemaElementRow(new[] { new SchemaElementCell("Item") { Value = "ink" } }));
            var source = new Schema(DetectionType.Pdf, new[] { new SchemaElement("Name") { Value = "Ann" } }, new[] { orders });
            var target = SchemaMatchingTests.Form("Product", "Buyer");
            var matching = new SchemaMatching { SourceSchema = source, TargetSchema = target };
            var mappings = new[]
            {
                new SchemaMatchingElement { SourceElement = source.Tables[0].GetRow(0).Single(), TargetElement = target.PlainElements.First() },
                new SchemaMatchingElement { SourceElement = source.PlainElements.Single(), TargetElement = target.PlainElements.Last() },
            };
            var rows = new SchemaMatchingRowsService();

            var second = await rows.GetRowAsync(new GetRowRequest(matching, 1, mappings), CancellationToken.None);
            var past = await rows.GetRowAsync(new GetRowRequest(matching, 5, mappings), CancellationToken.None);
            Assert.Equal(new[] { "ink>Product", "Ann>Buyer" }, second.Select(m => m.SourceElement.Value + ">" + m.TargetElement.Key));
            Assert.Equal(new[] { "Ann" }, past.Select(m => m.SourceElement.Value));

            var driver = new RecordingDriverPaste();
            var execute = new ExecuteSchemaService(driver);
            var nothing = new SchemaMatching { SourceSchema = source, TargetSchema = target, Mappings = new[] { new SchemaMatchingElement { SourceElement = new SchemaElement("Empty") { Value = "" }, TargetElement = target.PlainElements.First() } } };
            Assert.Equal(SchemaExecutionResultCode.NoChange, await execute.ExecuteAsync(new ExecuteSchemaRequest { SchemaMatching = nothing }, CancellationToken.None));
            Assert.Equal(SchemaExecutionResultCode.Success, await execute.ExecuteAsync(new ExecuteSchemaRequest { SchemaMatching = new SchemaMatching { SourceSchema = source, TargetSchema = target, Mappings = second } }, CancellationToken.None));
            Assert.Equal(2, driver.Applied.Single().SchemaMatching.Mappings.Length);
        }

        [Fact]
        public async Task A_document_is_named_by_its_pages_and_on_full_extraction_its_tables()
        {
            var table = new SchemaElementTable("Lines");
            table.AddRow(new SchemaElementRow(new[] { new SchemaElementCell("Qty") { Value = "2" } }));
            var schema = new Schema(DetectionType.Pdf, new[] { new SchemaElement("b") { PageIndex = 2 }, new SchemaElement("a") { PageIndex = 0 }, new SchemaElement("c") { PageIndex = 2 } }, new[] { table });
            var provider = new DocumentIdentifierProvider();

            Assert.Equal(new[] { "Page 1", "Page 3" }, await provider.GetDocumentIdentifiersAsync(new DocumentIdentifiersRequest { Schema = schema }, CancellationToken.None));
            Assert.Equal(new[] { "Page 1", "Page 3", schema.Tables[0].Key }, await provider.GetDocumentIdentifiersAsync(new DocumentIdentifiersRequest { Schema = schema, IsFullExtractionRequired = true }, CancellationToken.None));
            Assert.Empty(await provider.GetDocumentIdentifiersAsync(new DocumentIdentifiersRequest { Schema = new Schema(DetectionType.Pdf) }, CancellationToken.None));
        }

        [Fact]
        public async Task The_active_window_of_a_valid_node_is_its_top_window_and_a_stale_node_has_none()
        {
            var node = new Mock<IUiNodeX>().Object;
            var window = new Mock<IUiNodeX>().Object;
            var driver = new Mock<IDriverService>();
            var service = new ActiveWindowDataService(driver.Object);

            Assert.Null(await service.GetActiveWindowDataAsync(node, CancellationToken.None));
            driver.Setup(d => d.IsValid(node)).Returns(true);
            driver.Setup(d => d.GetTopParent(node)).Returns(window);
            var data = await service.GetActiveWindowDataAsync(node, CancellationToken.None);
            Assert.Same(node, data.Node);
            Assert.Same(window, data.ApplicationNode);
        }

        [Fact]
        public async Task The_marketing_consent_is_read_once_then_remembered_as_set_and_an_unreadable_one_counts_as_not_given()
        {
            var server = new SemanticServer(body => body.Count == 0 ? (object)true : new { });
            var account = new AccountConfigurationService(server, new TelemetryServiceNoImpl());

            Assert.True(await account.GetMarketingConsentAsync());
            Assert.True(await account.GetMarketingConsentAsync());
            await account.SetMarketingConsentAsync(false);
            Assert.False(await account.GetMarketingConsentAsync());
            Assert.Equal(new[] { "GET account/marketingConsent", "POST account/marketingConsent" }, server.Endpoints);
            Assert.False((bool)server.Requests[1].GetValue("consent", System.StringComparison.OrdinalIgnoreCase));

            var failing = new AccountConfigurationService(new SemanticServer(body => HttpStatusCode.ServiceUnavailable), new TelemetryServiceNoImpl());
            Assert.False(await failing.GetMarketingConsentAsync());
        }

        [Fact]
        public void The_http_client_factory_keeps_one_client_per_kind_of_options()
        {
            var factory = new HttpClientFactory(null, null);

            Assert.Same(factory.Get(null), factory.Get(new HttpClientOptions()));
            Assert.NotSame(factory.Get(null), factory.Get(new HttpClientOptions { RequiresAuthentication = false }));
            Assert.NotSame(factory.Get(null), factory.CreateTransient(null));
        }

        private sealed class RecordingDriverPaste : IExecuteSchemaWithDriverService
        {
            public List<ExecuteSchemaRequest> Applied { get; } = new List<ExecuteSchemaRequest>();

            public Task ApplyAsync(ExecuteSchemaRequest request, CancellationToken token)
            {
                Applied.Add(request);
                return Task.CompletedTask;
            }
        }
    }
}
