/*
 * Strategy definition holding a ready-made strategy instance instead of a type to resolve through
 * the service resolver.
 */
using UiPath.Semantic.Activities.Execution.Engine.Contracts;

namespace UiPath.Semantic.Activities.Execution.Engine.Executor.Models;

internal class InstanceStrategyDefinition : StrategyDefinition
{
    public InstanceStrategyDefinition(IStrategy strategy)
    {
        Strategy = new InstanceWrapper<IStrategy>(strategy);
    }
}
