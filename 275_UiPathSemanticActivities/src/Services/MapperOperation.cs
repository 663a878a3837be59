using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.Semantic.Activities.Services;

/// <summary>
/// A mapper operation that the mapper window completes once, with the execution result (or null).
/// </summary>
internal class MapperOperation : IMapperOperation
{
    private readonly TaskCompletionSource<SchemaMatchingExecutionResult> _completion =
        new TaskCompletionSource<SchemaMatchingExecutionResult>(TaskCreationOptions.RunContinuationsAsynchronously);

    private MapperOperation()
    {
    }

    public SchemaMatchingExecutionResult Result { get; private set; }

    public static MapperOperation Create() => new MapperOperation();

    public void Complete(SchemaMatchingExecutionResult result)
    {
        Result = result;
        _completion.TrySetResult(result);
    }

    public Task WaitForCompletionAsync() => _completion.Task;
}
