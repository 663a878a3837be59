/*
 * Selects an option in a native HTML select element. ExecuteAsync reads the element's option list
 * through the driver service and asks the text matching service to map the requested source value
 * onto one of those options. It then selects that option by text and clears focus. Each early exit
 * returns false, except when both the source and target values are empty, which returns true.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Execution.Services.Contracts;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Contracts.ActivityActions;
using UiPath.UIAutomationNext.Models;

namespace UiPath.Semantic.Activities.Execution.Strategies
{
    [ExecutionStrategy("NativeSelectItemStrategy.V1")]
    internal class NativeSelectItemStrategy : IStrategy
    {
        public NativeSelectItemStrategy(
            IDriverService driverService,
            IActivityActionService activityActionService,
            ITextItemMatchingService textMatchingService,
            IExecutionActionService executionActionService)
        {
            _driverService = driverService;
            _activityActionService = activityActionService;
            _textMatchingService = textMatchingService;
            _executionActionService = executionActionService;
        }

        public async Task<bool> ExecuteAsync(IExecutionContext context, CancellationToken token)
        {
            var sourceText = context.Matching.SourceElement.Value;
            var targetText = context.Matching.TargetElement.Value;

            // Both values empty means there is nothing to choose, which counts as success.
            if (string.IsNullOrEmpty(sourceText) && string.IsNullOrEmpty(targetText))
                return true;

            //native <select> has two layers of info which is not possible with single NUiElement
            //therefore, we expect the target element raw element, which is the node of <select> (not the server side RawElement which is NUiElement)
            if (context.Matching.TargetElement.RawElement is not IRawUiNodeElement { Node: var selectElement })
                return false;

            var selectInfo = await _driverService.GetNativeSelectItemInfoAsync(selectElement);

            // A null info object also fails here, because a null result is not true.
            if (selectInfo?.IsSelectionPossible is not true)
                return false;

            // Cancellation is checked after each awaited lookup, before any further work is done.
            token.ThrowIfCancellationRequested();

            // Without any listed options the source text is used unmatched; a source of "Blue" is
            // selected as "Blue" directly.
            var result = sourceText;

            //if options are available, apply matching + look up strategies again for one original option
            if (selectInfo?.Items?.ToArray() is { Length: > 0 } items)
                result = await _textMatchingService.GetSemanticMatchAsync(context.CreateValueMatchingRequest(items), token);

            token.ThrowIfCancellationRequested();

            // A null match means no option fits, so nothing is selected.
            if (result is null)
                return false;

            var trySelect = await TrySelectItem(context, result, token);
            // Focus is cleared whatever the selection outcome.
            await _executionActionService.TryClearFocusAsync(context, token);

            return trySelect;
        }

        /// <summary>
        /// Any exception, including one from cancellation, raised while building or running the
        /// select action is traced as an error and turned into false, so ExecuteAsync never
        /// receives it.
        /// </summary>
        private async Task<bool> TrySelectItem(
            IExecutionContext context,
            string item,
            CancellationToken token)
        {
            try
            {
                var data = ActivityActionHelpers.GetSelectItemData(context.TargetNode, item);
                await _activityActionService.SelectItemAsync(data, token);

                return true;
            }
            catch (Exception ex)
            {
                ex.Trace(TraceEventType.Error);
                return false;
            }
        }



        private readonly IDriverService _driverService;
        private readonly IActivityActionService _activityActionService;
        private readonly ITextItemMatchingService _textMatchingService;
        private readonly IExecutionActionService _executionActionService;
    }
}
