/*
 * Checks and waits on the visibility of an execution target before interaction, and does work only
 * for browser contexts; any other context reports success at once. WaitPopupDisappearAsync scrolls
 * the target into view, then polls the driver's app-visibility reading through the Retry helper,
 * treating a NotVisible target as covered by a pop-up. The first detection tells the context
 * callback that execution is blocked, and later polls wait on the callback's pause first. Once the
 * target is visible again, the block is cleared and focus is reset through the action service.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Execution.Services.Contracts;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Utils;

namespace UiPath.Semantic.Activities.Execution.Services
{
    internal class ExecutionInteractionService : IExecutionInteractionService
    {
        private readonly ITaggedLogger _logger;
        private readonly IDriverService _driverService;
        private readonly ISemaJsRunnerService _jsRunner;
        private readonly IExecutionActionService _executionActionService;

        public ExecutionInteractionService(
            IDriverService driverService,
            ISemaJsRunnerService jsRunner,
            IExecutionActionService executionActionService,
            ITaggedLoggerFactory factory)
        {
            _driverService = driverService;
            _jsRunner = jsRunner;
            _executionActionService = executionActionService;
            factory.TryCreate(nameof(ExecutionInteractionService), out _logger);
        }

        public async Task<bool> IsElementVisibleInAppContentAsync(IExecutionContext context)
        {
            if (!context.IsBrowser)
            {
                return true;
            }

            return await _jsRunner.IsElementVisibleInDocument(context.TargetNode);
        }

        public async Task<bool> WaitPopupDisappearAsync(IExecutionContext context, CancellationToken token)
        {
            if (!context.IsBrowser)
            {
                return true;
            }

            var perfLogger = _logger.GetPerformanceLogger(nameof(WaitPopupDisappearAsync));
            perfLogger.Info?.Write("Start pop-up detection");
            _driverService.TryScrollIntoView(context.TargetNode);
            // Shared with the retry lambda: it is set on the first NotVisible reading and read
            // after the loop to decide whether the blocked state must be cleared.
            var hasDetectedPopup = false;
            await Retry<bool>.DoAsync(async () =>
                {
                    if (token.IsCancellationRequested)
                    {
                        // Returning true here ends polling on cancellation; the token check after
                        // the loop then turns that into a false result instead of success.
                        return true;
                    }

                    if (hasDetectedPopup)
                    {
                        // Once a pop-up has been reported, each further poll first awaits
                        // WaitForPauseAsync before reading visibility again.
                        await context.Callback.WaitForPauseAsync();
                    }

                    await Task.Delay(10, token);
                    var visibility = _driverService.GetAppVisibility(context.TargetNode);
                    if (visibility == NodeVisibility.NotVisible)
                    {
                        if (!hasDetectedPopup)
                        {
                            perfLogger.Info?.Write("Found pop-up");
                            // Blocked is reported only on the first NotVisible reading of this
                            // wait; later NotVisible readings just return false to keep polling.
                            context.Callback.NotifyExecutionBlocked(BlockReason.Popup);
                        }

                        hasDetectedPopup = true;
                        return false;
                    }

                    return true;
                },
                timeout: 0,
                delay: 33,
                throwOnTimeout: false
            );

            if (token.IsCancellationRequested)
            {
                return false;
            }

            if (hasDetectedPopup)
            {
                // Undoes the Popup block reported during polling, then clears focus; both steps
                // run only when a pop-up was seen at least once.
                context.Callback.NotifyExecutionBlocked(BlockReason.None);
                await _executionActionService.TryClearFocusAsync(context, token);
            }

            perfLogger.Info?.Write("End pop-up detection");
            return true;
        }
    }
}
