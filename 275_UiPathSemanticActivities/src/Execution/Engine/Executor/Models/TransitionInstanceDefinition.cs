/*
 * Transition definition around an existing ITransition instance, used for fixed transitions such
 * as the end-strategy jump.
 */
using UiPath.Semantic.Activities.Execution.Engine.Contracts;

namespace UiPath.Semantic.Activities.Execution.Engine.Executor.Models;

internal class TransitionInstanceDefinition : TransitionDefinition
{
    public TransitionInstanceDefinition(ITransition transition)
    {
        Transition = new InstanceWrapper<ITransition>(transition);
    }
}
