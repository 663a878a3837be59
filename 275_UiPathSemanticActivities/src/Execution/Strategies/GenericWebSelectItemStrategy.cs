/*
 * Picks an item from a web dropdown in a browser by passing itself, as the dropdown callback, to
 * the execution action service's SelectWebItemAsync. ExecuteAsync first tries to open the dropdown
 * by typing search text. If that selection fails, it clears focus and retries by clicking.
 * OpenDropdownAsync dispatches on the current expand method, and the typing path can switch that
 * method to Click or mark the dropdown editable, which changes ShouldWaitForRequestDebounce. Both
 * fields are reset at the start of each ExecuteAsync, so their values only carry across the
 * callbacks of a single run.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Execution.Engine.Models;
using UiPath.Semantic.Activities.Execution.Services.Contracts;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Contracts.ActivityActions;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Models;

namespace UiPath.Semantic.Activities.Execution.Strategies
{
    [ExecutionStrategy("GenericWebSelectItemStrategy.V1")]
    internal class GenericWebSelectItemStrategy : IStrategy, IWebDropdownSelectCallback
    {
        public GenericWebSelectItemStrategy(
            IExecutionActionService executionActionService,
            IActivityActionService activityActionService,
            IDriverService driverService,
            IDriverAsyncService driverAsyncService,
            ISemaJsRunnerService jsRunner)
        {
            ExecutionActionService = executionActionService;
            ActivityActionService = activityActionService;
            DriverService = driverService;
            DriverAsyncService = driverAsyncService;
            JsRunner = jsRunner;
        }

        public virtual async Task<bool> ExecuteAsync(IExecutionContext context, CancellationToken token)
        {
            // Outside a browser the strategy does nothing and reports false.
            if (!context.IsBrowser)
                return false;

            // Reset on every run so that a Click mode or editable flag left by an earlier run does
            // not leak into this one; typing is always tried first.
            _dropdownExpandMethod = DropdownExpandMethod.TypeInto;
            _isEditableDropdown = false;

            var result = await ExecutionActionService.SelectWebItemAsync(context, this, token);

            // Focus is cleared before the retry so the failed typing attempt's focus does not
            // carry into the click attempt; clicking is the only fallback.
            if (!result)
            {
                await ExecutionActionService.TryClearFocusAsync(context, token);

                _dropdownExpandMethod = DropdownExpandMethod.Click;
                result = await ExecutionActionService.SelectWebItemAsync(context, this, token);
            }

            // Runs whether or not either attempt succeeded.
            await ExecutionActionService.TryClearFocusAsync(context, token);

            return result;
        }

        private enum DropdownExpandMethod
        {
            None,
            Click,
            TypeInto
        }

        /// <summary>
        /// Called back during SelectWebItemAsync; the None mode, or any other value, yields Failed
        /// without touching the page.
        /// </summary>
        public virtual Task<DropdownOpenResult> OpenDropdownAsync(IExecutionContext context, string runId, CancellationToken token) =>
            _dropdownExpandMethod switch
            {
                DropdownExpandMethod.Click => ClickToOpenDropdownAsync(context, runId, token),
                DropdownExpandMethod.TypeInto => TypeToOpenDropdownAsync(context, runId, token),
                _ => Task.FromResult(DropdownOpenResult.Failed),
            };

        public virtual async Task<bool> SelectOptionAsync(IUiNodeX dropdownOption, IExecutionContext context, CancellationToken token) =>
            await ExecutionActionService.ClickAsync(dropdownOption, context.InputMethod, token);



        protected IExecutionActionService ExecutionActionService { get; }
        protected IActivityActionService ActivityActionService { get; }
        protected IDriverService DriverService { get; }
        protected IDriverAsyncService DriverAsyncService { get; }
        protected ISemaJsRunnerService JsRunner { get; }

        private DropdownExpandMethod _dropdownExpandMethod;
        private bool _isEditableDropdown;

        /// <summary>
        /// True while typing is the open method or once typing has reached an editable input, since
        /// typed text can trigger a search; after a switch to Click with no editable input it is
        /// false.
        /// </summary>
        public virtual bool ShouldWaitForRequestDebounce => _dropdownExpandMethod == DropdownExpandMethod.TypeInto || _isEditableDropdown;
        public virtual bool ClearBeforeTyping => true;
        public virtual bool UsesItemVirtualization => false;

        /// <summary>
        /// Subclasses can return true to open the dropdown at its click point before typing,
        /// instead of typing straight into the target with window messages.
        /// </summary>
        protected virtual bool UseClickPointOnlyWhenAvailable => false;


        /// <summary>
        /// The runId is unused on this path; the result depends only on TryOpenDropDownAsync.
        /// </summary>
        private async Task<DropdownOpenResult> ClickToOpenDropdownAsync(IExecutionContext context, string runId, CancellationToken token)
        {
            if (!await ExecutionActionService.TryOpenDropDownAsync(context, token))
                return DropdownOpenResult.Failed;

            return DropdownOpenResult.Opened;
        }

        private async Task<DropdownOpenResult> TypeToOpenDropdownAsync(IExecutionContext context, string runId, CancellationToken token)
        {
            // Example: a source value of "A\nApple\tRed" gives "Apple", the first newline- or
            // tab-separated piece with at least two characters; if no piece qualifies the result
            // is null and opening fails.
            var searchText = GetSelectItemSearchText(context.Matching.SourceElement.Value);
            if (string.IsNullOrWhiteSpace(searchText))
                return DropdownOpenResult.Failed;

            var typeResult = false;
            //if necessary, find the input element through evaluation

            if (UseClickPointOnlyWhenAvailable && context.TryGetClickPointInfo(out var _))
            {
                var typeContext = ClearBeforeTyping ? TypeOptions.ClearBefore : TypeOptions.None;

                typeResult = await ExecutionActionService.TryOpenDropDownAsync(context, token);
                if (typeResult)
                    typeResult = await ExecutionActionService.TypeAsync(context, searchText, typeContext, token);
            }
            else
            {
                var typeContext = ClearBeforeTyping ? TypeOptions.SendWindowMessages | TypeOptions.ClearBefore : TypeOptions.SendWindowMessages;
                typeResult = await ExecutionActionService.TypeAsync(context, searchText, typeContext, token);
            }

            // When direct typing fails, a separate editable input inside the dropdown is looked up
            // and typed into instead.
            if (!typeResult)
                typeResult = await TypeIntoWebDropdownInputAsync(context, searchText, runId, token);

            // Any successful typing marks the dropdown editable, which keeps the debounce wait on
            // even if the expand method later becomes Click.
            if (typeResult)
            {
                _isEditableDropdown = true;
                return DropdownOpenResult.Opened;
            }

            // Typing failed but the page reports the dropdown as expanded, so it counts as opened
            // and any later opens in this run use Click.
            if (await JsRunner.HasDropdownExpanded(context.TargetNode))
            {
                _dropdownExpandMethod = DropdownExpandMethod.Click;
                return DropdownOpenResult.Opened;
            }
            
            return DropdownOpenResult.Failed;
        }

        private static string GetSelectItemSearchText(string targetText) =>
            targetText.Split(new[] { '\n', '\r', '\t' }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault(w => w.Length >= 2);




        private async Task<bool> TypeIntoWebDropdownInputAsync(
                IExecutionContext context,
                string value,
                string runId,
                CancellationToken token)
        {
            // The JS runner classifies the dropdown's editable element; TextArea later selects
            // multi-line empty-field handling, and every other valid kind selects single-line.
            var inputType = await JsRunner.GetDropdownEditableElement(context.TargetNode);

            // Invalid means the dropdown has no editable element, so no search for an input node
            // follows.
            if (inputType == WebInputType.Invalid)
                return false;

            var inputNode = await GetWebDropdownInputAsync(context, runId, token);

            if (inputNode is null)
                return false;

            var emptyFieldMode = inputType == WebInputType.TextArea
                ? NEmptyFieldMode.MultiLine
                : NEmptyFieldMode.SingleLine;

            var typeIntoData = ActivityActionHelpers.GetTypeIntoData(inputNode, context.InputMethod, value, emptyFieldMode);

            // The outcome of TypeIntoAsync is not inspected; reaching this point counts as
            // success.
            await ActivityActionService.TypeIntoAsync(typeIntoData, token);
            return true;
        }

        private async Task<IUiNodeX> GetWebDropdownInputAsync(
                IExecutionContext context,
                string runId,
                CancellationToken token)
        {
            //start from parent frame
            var frame = DriverService.GetFrameParent(context.TargetNode) ?? context.TargetApp;

            // Only an element tagged with this run's id matches, so an input tagged by another run
            // is not picked up; the search starts at the target's parent frame, or at the whole
            // app when there is none.
            var selector = new PartialSelectorData
            {
                FindAll = false,
                Selector = $"<webctrl data-uipath-semantic-dropdown-editable-id='{runId}' />"
            };

            var data = (await DriverAsyncService.MultiFindAsync(frame, new ISelectorData[] { selector }, NWaitForReady.Complete, NElementVisibility.None, 0, token))
                .GetNodes();

            // Null when the search returns no node array or an empty one; otherwise the first
            // node.
            return data is null ? null : (data.Length == 0 ? null : data[0]);
        }
    }
}
