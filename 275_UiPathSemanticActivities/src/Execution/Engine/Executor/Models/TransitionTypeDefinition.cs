/*
 * Transition definition holding only a type, registered by On<T>() and obtained through the
 * service resolver when requested.
 */
using UiPath.Semantic.Activities.Execution.Engine.Contracts;

namespace UiPath.Semantic.Activities.Execution.Engine.Executor.Models;

internal class TransitionTypeDefinition : TransitionDefinition
{
    public TransitionTypeDefinition(Type transitionType)
    {
        Transition = new InstanceWrapper<ITransition>(transitionType);
    }
}
