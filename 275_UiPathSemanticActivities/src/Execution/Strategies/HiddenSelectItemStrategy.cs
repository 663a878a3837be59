/*
 * Selects an option in a hidden native SELECT that sits next to the browser target. It looks among
 * the children of the target's parent for SELECT elements and reads the options of the first one,
 * but only if that one is not visible. The requested text is matched against those options, the
 * matched text is typed into the target without a click, and Down then Enter are sent.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Execution.Services.Contracts;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Contracts.ActivityActions;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Models;

namespace UiPath.Semantic.Activities.Execution.Strategies
{
    [ExecutionStrategy("HiddenSelectItemStrategy.V1")]
    internal class HiddenSelectItemStrategy : IStrategy
    {
        private readonly IActivityActionService _activityActionService;
        private readonly IDriverService _driverService;
        private readonly ITextItemMatchingService _textMatchingService;
        private readonly IExecutionActionService _executionUtilsService;
        private readonly ITaggedLogger _logger;

        public HiddenSelectItemStrategy(
            IDriverService driverService,
            IActivityActionService activityActionService,
            ITextItemMatchingService textMatchingService,
            IExecutionActionService executionUtilsService,
            ITaggedLoggerFactory factory)
        {
            _driverService = driverService;
            _activityActionService = activityActionService;
            _textMatchingService = textMatchingService;
            _executionUtilsService = executionUtilsService;

            factory.TryCreate(nameof(HiddenSelectItemStrategy), out _logger);
        }

        public async Task<bool> ExecuteAsync(IExecutionContext context, CancellationToken token)
        {
            if (!context.IsBrowser)
            {
                return false;
            }

            await _executionUtilsService.TryClearFocusAsync(context, token);
            // Lookup errors give SelectItemInfo(null) instead of an exception.
            var selectInfo = await TryDriverFindHiddenOptionsAsync(context.TargetNode, token);

            if (!selectInfo.IsSelectionPossible)
            {
                return false;
            }

            token.ThrowIfCancellationRequested();

            var find = context.Matching.SourceElement.Value;
            // The match is made only against the option texts read from the hidden SELECT.
            var itemToSelect = await _textMatchingService.TryGetItemToSelectAsync(selectInfo.Items.ToArray(), find, token);

            if (itemToSelect == null)
            {
                return false;
            }

            // Perform the selection in a HIDDEN dropdown
            var typeIntoOption = ActivityActionHelpers.GetTypeIntoData(context.TargetNode, context.InputMethod, itemToSelect, NEmptyFieldMode.SingleEvents, NClickMode.DoNotClick);
            // Text must be typed in
            await _activityActionService.TypeIntoAsync(typeIntoOption, token);

            // A fixed 333 ms pause separates the typing from the Down and Enter keys. Cancellation
            // during the pause throws.
            await Task.Delay(333, token);

            token.ThrowIfCancellationRequested();

            // DoNotEmpty keeps the text just typed in the field while Down and Enter are sent.
            var pressDownEnter = ActivityActionHelpers.GetTypeIntoData(context.TargetNode, context.InputMethod, "[k(down)][k(enter)]", NEmptyFieldMode.DoNotEmpty);
            await _activityActionService.TypeIntoAsync(pressDownEnter, token);
            return true;
        }

        private async Task<SelectItemInfo> TryDriverFindHiddenOptionsAsync(IUiNodeX targetNode, CancellationToken token)
        {
            // Query driver service for select items
            try
            {
                var parent = _driverService.GetParent(targetNode);
                // The selector limits the parent's children to SELECT elements, which in effect
                // are the target and its siblings.
                var children = (await _driverService.GetChildrenAsync(parent, "<webctrl tag='SELECT' />", 0, token)).ToArray();

                if (children.Length != 0)
                {
                    // Only the first SELECT found is considered. If it is visible, the method
                    // returns the empty info.
                    var child = children[0];

                    if (!_driverService.IsVisible(child))
                    {
                        return await _driverService.GetNativeSelectItemInfoAsync(child);
                    }
                }
            }
            catch
            {
                // Any failure in the lookup is only logged, and the empty SelectItemInfo is
                // returned below.
                _logger.Info?.Write($"Error while looking for SELECT among siblings");
            }

            return new SelectItemInfo(null);
        }
    }
}
