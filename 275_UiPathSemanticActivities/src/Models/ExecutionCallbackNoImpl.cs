/*
 * An execution callback that does nothing: notifications and pauses are ignored, the pause wait
 * completes at once, row requests echo back the request's own mappings, and matching and string
 * representation complete with null. Instance is one shared object to pass where a callback is
 * required.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Extensions;

namespace UiPath.Semantic.Activities.Models;

[ExcludeFromCodeCoverage]
internal class ExecutionCallbackNoImpl : IExecutionCallback
{
    public static IExecutionCallback Instance { get; } = new ExecutionCallbackNoImpl();

    public void NotifyExecutionBlocked(BlockReason blockReason) { }

    public void NotifyRecovery(bool isRecovering) { }

    public void NotifyLookForDynamicFields(bool isLookingFor) { }

    public void NotifyWrappingUp() { }

    /// <summary>
    /// Completes with null: no matching is made here.
    /// </summary>
    public Task<SchemaMatching> MatchAsync(Schema sourceSchema, Schema destinationSchema, CancellationToken token) =>
        Task.FromResult((SchemaMatching)null);

    public void Pause(PauseReason reason) { }

    public Task WaitForPauseAsync() => Task.CompletedTask;

    /// <summary>
    /// Returns the request's mappings unchanged, so the caller gets back the same array it sent.
    /// </summary>
    public Task<SchemaMatchingElement[]> GetRowAsync(GetRowRequest request, CancellationToken token) =>
        Task.FromResult(request.Mappings);

    public Task<SchemaMatchingElement[]> GetCurrentRowAsync(GetRowRequest request, CancellationToken token) =>
        Task.FromResult(request.Mappings);

    /// <summary>
    /// Zero for any definitions, null included.
    /// </summary>
    public int GetRowCount(SchemaColumnDefinition[] definitions) => 0;

    public Task<string> GetStringRepresentationAsync(SchemaMatching schemaMatching, CancellationToken token) =>
        Task.FromResult((string)null);
}
