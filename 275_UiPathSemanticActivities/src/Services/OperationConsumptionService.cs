using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.Semantic.Activities.Services;

/// <summary>
/// Asks the semantic server (its consumption endpoints) about each operation. A server that can't be reached or
/// that fails refuses the operation: no answer is ever taken as a success.
/// </summary>
internal class OperationConsumptionService : IOperationConsumptionService
{
    private readonly IHttpClient _httpClient;
    private readonly ITelemetryService _telemetryService;

    public OperationConsumptionService(IHttpClientBuilder clientBuilder, ITelemetryService telemetryService)
    {
        _httpClient = clientBuilder.Create(nameof(OperationConsumptionService));
        _telemetryService = telemetryService;
    }

    public async Task<StartOperationResult> StartOperationAsync(SemanticFeature feature, string lastOperationId, CancellationToken token)
    {
        try
        {
            return await _httpClient.PostAsJsonAsync<StartOperationResult>(
                new { Feature = feature.ToString(), LastOperationId = lastOperationId }, "consumption/operations", token)
                ?? new StartOperationResult();
        }
        catch (Exception e)
        {
            _telemetryService.SendException(e);
            return new StartOperationResult();
        }
    }

    public Task<ConsumptionResult> CanConsumeOperationAsync(SemanticFeature feature, string operationId, CancellationToken token) =>
        PostAsync($"consumption/operations/{Uri.EscapeDataString(operationId)}/check?feature={feature}", token);

    public Task<ConsumptionResult> ConsumeOperationAsync(SemanticFeature feature, string operationId, CancellationToken token) =>
        PostAsync($"consumption/operations/{Uri.EscapeDataString(operationId)}?feature={feature}", token);

    private async Task<ConsumptionResult> PostAsync(string endpoint, CancellationToken token)
    {
        try
        {
            return await _httpClient.PostAsync<ConsumptionResult>(endpoint, token);
        }
        catch (Exception e)
        {
            _telemetryService.SendException(e);
            return ConsumptionResult.Failed;
        }
    }
}
