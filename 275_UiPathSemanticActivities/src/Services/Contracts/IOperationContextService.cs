using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Services.Contracts;

/// <summary>
/// The context of the operation in progress (who started it, its session and ids), as its strategy gives it.
/// </summary>
internal interface IOperationContextService
{
    void Initialize(IOperationContextStrategy strategy);

    OperationContext GetCurrentContext();
}

/// <summary>
/// Gives the context of the current operation.
/// </summary>
internal interface IOperationContextStrategy
{
    OperationContext GetCurrentContext();
}

/// <summary>
/// Makes the strategies that give the operation context.
/// </summary>
internal interface IOperationContextStrategyFactory
{
    /// <summary>One context for the whole program, begun from the parameters and changed in place as operations go on.</summary>
    IOperationContextStrategy CreateSyncStrategy(OperationContextParameters parameters);
}
