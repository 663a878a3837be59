/*
 * Creates state machines by running the caller's configuration delegate against a fresh builder.
 * It then pairs the resulting definition with one logger, created under a fixed tag and shared by
 * every machine this factory returns.
 */
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Execution.Engine.Executor.Builders;
using UiPath.UIAutomationNext.Logger;

namespace UiPath.Semantic.Activities.Execution.Engine.Executor;

internal class ExecutionStateMachineFactory : IExecutionStateMachineFactory
{
    private readonly ITaggedLogger _logger;

    public ExecutionStateMachineFactory(ITaggedLoggerFactory factory)
    {
        factory.TryCreate("ExecutionStateMachine", out _logger);
    }

    public IExecutionStateMachine CreateExecutor(Action<IExecutorDefinitionBuilder> builder)
    {
        var executorBuilder = new ExecutorDefinitionBuilder();

        builder(executorBuilder);

        return new ExecutionStateMachine(executorBuilder.ExecutionDefinition, _logger);
    }
}
