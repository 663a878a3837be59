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
