/*
 * Selects a dropdown item on Coupa pages by reusing the generic web select flow, overriding only
 * how an option is clicked. The strategy runs only when the context carries CoupaFrameworkInfo
 * whose RequiresAdditionalClickOnSelect is set.
 */
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Execution.Services.Contracts;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Contracts.ActivityActions;

namespace UiPath.Semantic.Activities.Execution.Strategies;

[ExecutionStrategy("CoupaSelectItemStrategy.V1")]
internal class CoupaSelectItemStrategy : GenericWebSelectItemStrategy
{
    public CoupaSelectItemStrategy(
        IExecutionActionService executionActionService,
        IActivityActionService activityActionService,
        IDriverService driverService,
        IDriverAsyncService driverAsyncService,
        ISemaJsRunnerService jsRunner)
        : base(executionActionService, activityActionService, driverService, driverAsyncService, jsRunner)
    {
    }

    public override async Task<bool> ExecuteAsync(IExecutionContext context, CancellationToken token)
    {
        // If either check fails, the base flow is never started and false is returned.
        return context.TryGetFrameworkInfo<CoupaFrameworkInfo>(out var frameworkInfo) &&
               frameworkInfo.RequiresAdditionalClickOnSelect &&
               await base.ExecuteAsync(context, token);
    }

    public override async Task<bool> SelectOptionAsync(IUiNodeX dropdownOption, IExecutionContext context, CancellationToken token)
    {
        // A failed first click ends the selection; a second click is tried only when the option is
        // still visible afterwards.
        var result = await ExecutionActionService.ClickAsync(dropdownOption, context.InputMethod, token);
        if (!result)
        {
            return false;
        }

        // max one more time if the option is still visible
        if (DriverService.IsVisible(dropdownOption))
        {
            // The second click's result replaces the first one.
            result = await ExecutionActionService.ClickAsync(dropdownOption, context.InputMethod, token);
        }

        return result;
    }
}
