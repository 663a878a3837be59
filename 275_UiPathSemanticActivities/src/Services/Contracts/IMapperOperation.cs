using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Services.Contracts;

/// <summary>
/// The run of the mapper window: its result is null until the user's matching ran (or the window closed).
/// </summary>
internal interface IMapperOperation
{
    SchemaMatchingExecutionResult Result { get; }

    Task WaitForCompletionAsync();
}
