/*
 * Tags a strategy class with an id, which StrategyDefinition.GetId reads to match strategies
 * against a trace.
 */
namespace UiPath.Semantic.Activities.Execution.Engine.Contracts;

[AttributeUsage(AttributeTargets.Class)]
internal class ExecutionStrategyAttribute : Attribute
{
    public ExecutionStrategyAttribute(string id)
    {
        Id = id;
    }

    public string Id { get; }
}
