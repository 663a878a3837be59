/*
 * Clicks the centre of the item node already stored in context.DropdownData.ItemNode, using the
 * context's input method. It returns false without sending input when no node has been set.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Services;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Contracts.ActivityActions;

namespace UiPath.Semantic.Activities.Execution.Strategies
{
    [ExecutionStrategy("SelectItemStrategy.V1")]
    internal class SelectItemStrategy : IStrategy
    {
        private readonly IActivityActionService _activityActionService;

        public SelectItemStrategy(IActivityActionService activityActionService)
        {
            _activityActionService = activityActionService;
        }

        public async Task<bool> ExecuteAsync(IExecutionContext context, CancellationToken token)
        {
            if (context.DropdownData.ItemNode == null)
            {
                return false;
            }

            // NPosition.Center with both offsets at 0 clicks the exact centre of the item's
            // bounds.
            var clickAction = ActivityActionHelpers.GetClickData(
                context.DropdownData.ItemNode,
                context.InputMethod,
                NPosition.Center,
                0,
                0);

            await _activityActionService.ClickAsync(clickAction, token);
            return true;
        }
    }
}
