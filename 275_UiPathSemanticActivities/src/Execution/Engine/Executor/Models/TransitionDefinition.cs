/*
 * Base for a transition: a wrapped ITransition resolved through a service resolver, plus the
 * destination state name. ToString yields text such as "EmptyTransition ---> 'Next'".
 */
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Execution.Engine.Executor.Models;

internal abstract class TransitionDefinition
{
    public InstanceWrapper<ITransition> Transition { get; protected set; }

    public string DestinationState { get; set; }

    public ITransition GetTransition(IServiceResolver resolver)
    {
        return Transition.GetValue(resolver);
    }

    public override string ToString()
    {
        var transition = Transition?.RawValue?.GetType()?.Name;
        return $"{transition} ---> '{DestinationState}'";
    }
}
