/*
 * Base for a strategy step. It holds the strategy as an instance or type wrapper that is resolved
 * on demand through a service resolver. It also holds the strategy's ordered outgoing transitions,
 * and an id read from ExecutionStrategyAttribute for matching against traces.
 */
using System.ComponentModel;
using System.Reflection;
using Newtonsoft.Json;
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Execution.Engine.Executor.Models;

internal abstract class StrategyDefinition
{
    private readonly Lazy<ExecutionStrategyAttribute?> _stepAttribute;

    protected StrategyDefinition()
    {
        // Lazy because derived constructors set Strategy only after this base constructor runs;
        // the attribute is read once, on the first GetId.
        _stepAttribute = new Lazy<ExecutionStrategyAttribute?>(GetExecutionAttribute);
    }

    public InstanceWrapper<IStrategy> Strategy { get; protected set; }

    public IStrategy? GetStrategy(IServiceResolver serviceResolver)
    {
        return Strategy.GetValue(serviceResolver);
    }
    
    public List<TransitionDefinition> Transitions { get; } = new List<TransitionDefinition>();

    public void AddTransition(TransitionDefinition transition)
    {
        if (transition == null) return;
        
        Transitions.Add(transition);
    }

    public string? GetId()
    {
        return _stepAttribute.Value?.Id;
    }

    private ExecutionStrategyAttribute? GetExecutionAttribute()
    {
        if (Strategy.RawValue != null)
        {
            // Uses instance attributes via TypeDescriptor when an instance exists; otherwise uses
            // the declared type's own attribute and ignores inherited ones.
            return TypeDescriptor.GetAttributes(Strategy.RawValue).OfType<ExecutionStrategyAttribute>().FirstOrDefault();
        }
        return Strategy.ValueType.GetCustomAttribute<ExecutionStrategyAttribute>(false);
    }

    public bool HasId(string strategyId)
    {
        return string.Equals(GetId(), strategyId, StringComparison.InvariantCultureIgnoreCase);
    }
}
