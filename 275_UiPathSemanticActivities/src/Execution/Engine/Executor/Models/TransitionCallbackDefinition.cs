/*
 * Lets a delegate act as an ITransition. The wrapper forwards the context and token to the
 * callback, and the definition stores that wrapper as an instance transition.
 */
using UiPath.Semantic.Activities.Execution.Engine.Contracts;

namespace UiPath.Semantic.Activities.Execution.Engine.Executor.Models;

internal class TransitionCallbackWrapper : ITransition
{
    private readonly Func<IExecutionContext, CancellationToken, Task<bool>> _callback;

    public TransitionCallbackWrapper(Func<IExecutionContext, CancellationToken, Task<bool>> callback)
    {
        _callback = callback;
    }

    public Task<bool> ExecuteAsync(IExecutionContext context, CancellationToken token)
    {
        return _callback.Invoke(context, token);
    }
}

internal class TransitionCallbackDefinition : TransitionDefinition
{
    public TransitionCallbackDefinition(Func<IExecutionContext, CancellationToken, Task<bool>> callback)
    {
        Transition = new InstanceWrapper<ITransition>((ITransition)new TransitionCallbackWrapper(callback));
    }
}
