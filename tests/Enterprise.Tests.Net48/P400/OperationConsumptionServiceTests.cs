extern alias P084;

using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Enterprise.Tests.P275;
using P084::UiPath.Semantic.Activities.Enums;
using P084::UiPath.Semantic.Activities.Models;
using P084::UiPath.Semantic.Activities.Services;
using Xunit;

namespace Enterprise.Tests.P400
{
    /// <summary>The server decides each operation; a server that fails refuses it (no bypass).</summary>
    public class OperationConsumptionServiceTests
    {
        [Fact]
        public async Task The_server_starts_checks_and_consumes_an_operation_by_its_id()
        {
            var server = new SemanticServer(body => body.Count > 0
                ? (object)new StartOperationResult { OperationId = "op/1", Result = ConsumptionResult.Success }
                : ConsumptionResult.Success);
            var service = new OperationConsumptionService(server, new TelemetryServiceNoImpl());

            var started = await service.StartOperationAsync(SemanticFeature.IntegratedAgent, null, CancellationToken.None);
            Assert.True(started.IsSuccessful);
            Assert.Equal(ConsumptionResult.Success, await service.ConsumeOperationAsync(SemanticFeature.IntegratedAgent, started.OperationId, CancellationToken.None));
            Assert.Equal("POST consumption/operations/op%2F1?feature=IntegratedAgent", server.Endpoints[1]);
        }

        [Fact]
        public async Task A_failing_server_refuses_the_start_the_check_and_the_consumption()
        {
            var service = new OperationConsumptionService(new SemanticServer(body => HttpStatusCode.ServiceUnavailable), new TelemetryServiceNoImpl());

            Assert.False((await service.StartOperationAsync(SemanticFeature.IntegratedAgent, "last", CancellationToken.None)).IsSuccessful);
            Assert.Equal(ConsumptionResult.Failed, await service.CanConsumeOperationAsync(SemanticFeature.IntegratedAgent, "op", CancellationToken.None));
            Assert.Equal(ConsumptionResult.Failed, await service.ConsumeOperationAsync(SemanticFeature.IntegratedAgent, "op", CancellationToken.None));
        }
    }
}
