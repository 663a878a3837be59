/*
 * Strategy definition holding only the type T, registered by Execute<T>() and obtained through the
 * service resolver when requested.
 */
using UiPath.Semantic.Activities.Execution.Engine.Contracts;

namespace UiPath.Semantic.Activities.Execution.Engine.Executor.Models;

internal class TypedStrategyDefinition<T> : StrategyDefinition where T : IStrategy
{
    public TypedStrategyDefinition()
    {
        Strategy = new InstanceWrapper<IStrategy>(typeof(T));
    }
}
