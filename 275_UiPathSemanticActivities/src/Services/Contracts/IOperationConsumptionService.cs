using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Services.Contracts;

/// <summary>
/// The units that the operations of a feature consume on the semantic server: an operation is started (continuing
/// the last one where the server allows it), checked before its paste and consumed once it has run.
/// </summary>
internal interface IOperationConsumptionService
{
    Task<StartOperationResult> StartOperationAsync(SemanticFeature feature, string lastOperationId, CancellationToken token);

    Task<ConsumptionResult> CanConsumeOperationAsync(SemanticFeature feature, string operationId, CancellationToken token);

    Task<ConsumptionResult> ConsumeOperationAsync(SemanticFeature feature, string operationId, CancellationToken token);
}
