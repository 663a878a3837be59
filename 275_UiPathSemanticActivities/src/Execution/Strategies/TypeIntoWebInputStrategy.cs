/*
 * Fills a web input either by typing directly or through the shared dropdown-selection flow, with
 * this class acting as that flow's callback. Direct typing is used when the typed bag marks the
 * form input as Standard or the target is a date range. Other inputs go to SelectWebItemAsync,
 * which can call back OpenDropdownAsync to type the value and SelectOptionAsync to click an
 * option. The three fixed properties tell the flow to wait for request debounce, clear before
 * typing and expect no item virtualization.
 */
using System.Threading;
using System.Threading.Tasks;

using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Execution.Engine.Models;
using UiPath.Semantic.Activities.Execution.Services.Contracts;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;

namespace UiPath.Semantic.Activities.Execution.Strategies
{
    [ExecutionStrategy("TypeIntoWebInputStrategy.V1")]
    internal class TypeIntoWebInputStrategy : IStrategy,IWebDropdownSelectCallback
    {
        private readonly IExecutionActionService _executionActionService;

        public TypeIntoWebInputStrategy(IExecutionActionService executionActionService)
        {
            _executionActionService = executionActionService;
        }

        public bool ShouldWaitForRequestDebounce => true;
        public bool ClearBeforeTyping => true;
        public bool UsesItemVirtualization => false;

        public async Task<bool> ExecuteAsync(IExecutionContext context, CancellationToken token)
        {
            if (!context.IsBrowser)
            {
                return false;
            }

            var value = context.Matching.SourceElement.Value;

            // A missing "FormInputType" entry defaults to Unknown, so such inputs take the
            // dropdown path unless the target is a date range.
            if (context.TypedBag.Get("FormInputType", FormInputType.Unknown) == FormInputType.Standard ||
                context.Matching.TargetElement.GetDateTimeType() == DateTimeType.DateRange)
            {
                await _executionActionService.TypeAsync(context, value, TypeOptions.All, token);
            }
            else
            {
                // Passing this instance as the callback routes the flow's opening and selecting
                // steps back into the two explicit interface methods below.
                await _executionActionService.SelectWebItemAsync(context, this, token);
            }

            await _executionActionService.TryClearFocusAsync(context, token);

            return true;
        }

        async Task<DropdownOpenResult> IWebDropdownSelectCallback.OpenDropdownAsync(
            IExecutionContext context,
            string runId,
            CancellationToken token)
        {
            var value = context.Matching.SourceElement.Value;

            // TypeAsync's boolean result decides the outcome: if typing reports that nothing
            // happened, the dropdown counts as Locked rather than Opened.
            var somethingHappened = await _executionActionService.TypeAsync(context, value, TypeOptions.All, token);

            return somethingHappened ? DropdownOpenResult.Opened : DropdownOpenResult.Locked;
        }

        async Task<bool> IWebDropdownSelectCallback.SelectOptionAsync(
            IUiNodeX dropdownOption,
            IExecutionContext context,
            CancellationToken token)
        {
            // The click's own success flag is returned as the selection result, with no extra
            // check that the option took effect.
            return await _executionActionService.ClickAsync(dropdownOption, context.InputMethod, token);
        }
    }
}
