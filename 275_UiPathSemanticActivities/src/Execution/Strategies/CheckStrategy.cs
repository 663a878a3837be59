using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Execution.Services.Contracts;
using UiPath.Semantic.Activities.Services;

namespace UiPath.Semantic.Activities.Execution.Strategies;

[ExecutionStrategy("CheckStrategy.V1")]
internal class CheckStrategy : IStrategy
{
    private readonly IExecutionActionService _executionActionService;

    public CheckStrategy(IExecutionActionService executionActionService)
    {
        _executionActionService = executionActionService;
    }

    public async Task<bool> ExecuteAsync(IExecutionContext context, CancellationToken token)
    {
        if (!ExecutionHelper.TryInferCheckboxState(context.Matching, out var targetChecked))
        {
            return false;
        }

        // since the checkbox isChecked from the server contains the result of the execution and not the initial state we need to stop if the change was already applied.
        // this is necessary for inputs that may not have been processed correctly thus the check at the start will be selected by mistake
        if (context.Matching.TargetElement.Value == "true" && targetChecked)
        {
            return true;
        }

        if (context.Matching.TargetElement.Value == "false" && !targetChecked)
        {
            return true;
        }

        return await _executionActionService.CheckAsync(context, token);
    }
}
