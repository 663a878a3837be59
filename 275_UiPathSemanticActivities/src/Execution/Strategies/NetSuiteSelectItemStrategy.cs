/*
 * Selects an item in a NetSuite dropdown inside a browser page. The path depends on the select
 * type in the context's NetSuite framework info. Simple and multi dropdowns are read and set by
 * script calls. Popup dropdowns are driven by clicking and typing, then polling the popup state,
 * and finally clicking the matched item. Each path picks its item by asking the text matching
 * service for a semantic match against the listed option texts. Each path turns its own exceptions
 * into false, and ExecuteAsync turns a false result into a FrameworkExecutionException once focus
 * has been cleared.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Exceptions;
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Execution.Services.Contracts;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Contracts.ActivityActions;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Models;
using UiPath.UIAutomationNext.Utils;

namespace UiPath.Semantic.Activities.Execution.Strategies
{
    [ExecutionStrategy("NetSuiteSelectItemStrategy.V1")]
    internal class NetSuiteSelectItemStrategy : IStrategy
    {
        private readonly IExecutionActionService _executionActionService;
        private readonly ITextItemMatchingService _textItemMatchingService;
        private readonly ITelemetryService _telemetryService;
        private readonly ISemaJsRunnerService _semaJsRunnerService;

        private readonly IActivityActionService _activityActionService;
        private readonly IDriverService _driverService;
        private readonly IDriverAsyncService _driverAsyncService;

        public NetSuiteSelectItemStrategy(
            IExecutionActionService executionActionService,
            ISemaJsRunnerService semaJsRunnerService,
            IActivityActionService activityActionService,
            ITelemetryService telemetryService,
            ITextItemMatchingService textItemMatchingService,
            IDriverAsyncService driverAsyncService,
            IDriverService driverService)
        {
            _executionActionService = executionActionService;
            _activityActionService = activityActionService;
            _semaJsRunnerService = semaJsRunnerService;
            _telemetryService = telemetryService;
            _textItemMatchingService = textItemMatchingService;
            _driverAsyncService = driverAsyncService;
            _driverService = driverService;
        }

        /// <summary>
        /// Returns false only when the strategy does not apply: the target is not in a browser,
        /// cancellation was already requested, or the context has no NetSuite framework info. Past
        /// that point it either returns true or throws, so a failed selection reaches the caller as
        /// an exception rather than as false.
        /// </summary>
        public async Task<bool> ExecuteAsync(IExecutionContext context, CancellationToken token)
        {
            if (!context.IsBrowser || token.IsCancellationRequested || !context.TryGetFrameworkInfo(out NetSuiteFrameworkInfo netSuiteFrameworkInfo))
            {
                return false;
            }

            var result = false;
            // A SelectType not listed in this switch leaves result false, so it ends in the
            // exception below.
            switch (netSuiteFrameworkInfo.SelectType)
            {
                case NetSuiteSelectType.Select:
                    result = await TryExecuteSimpleDropdownAsync(context, token);
                    break;
                case NetSuiteSelectType.MultiSelect:
                    result = await TryExecuteMultiDropdownAsync(context, token);
                    break;
                case NetSuiteSelectType.PopupSelect:
                    result = await TryExecutePopupDropdownAsync(context, token);
                    token.ThrowIfCancellationRequested();
                    // When the popup path fails, an empty string is typed into the target field.
                    // The result stays false, so the exception below is still thrown afterwards.
                    if (!result)
                    {
                        await _activityActionService.TypeIntoAsync(
                            ActivityActionHelpers.GetTypeIntoData(context.TargetNode, InputMethod.WinMessages, string.Empty),
                            token);
                    }
                    break;
            }

            // Cancellation throws here instead of returning. Focus is cleared whether or not the
            // selection succeeded, and before the failure exception is raised.
            token.ThrowIfCancellationRequested();
            await _executionActionService.TryClearFocusAsync(context, token);

            if (!result)
            {
                throw new FrameworkExecutionException(DOMFrameworkType.NetSuite);
            }

            return true;
        }

        /// <summary>
        /// Reads the dropdown's item texts by script and asks the matching service which item fits
        /// the source value. It then selects that item by its text. Any exception is sent to
        /// telemetry without awaiting and becomes false, which leaves the final failure handling to
        /// ExecuteAsync.
        /// </summary>
        private async Task<bool> TryExecuteSimpleDropdownAsync(IExecutionContext context, CancellationToken token)
        {
            try
            {
                var options = await _semaJsRunnerService.GetNetSuiteDropdownItems(context.TargetNode);
                if (options.IsNullOrEmpty() || token.IsCancellationRequested)
                {
                    return false;
                }

                var valueMatchingRequest = context.CreateValueMatchingRequest(options);
                var targetOption = await _textItemMatchingService.GetSemanticMatchAsync(valueMatchingRequest, token);

                // The match must equal one of the listed options exactly. A text the service
                // returns that is not in the list is rejected and never passed to the select
                // script.
                if (targetOption.IsNullOrEmpty() || !options.Contains(targetOption) || token.IsCancellationRequested)
                {
                    return false;
                }

                return await _semaJsRunnerService.SelectNetSuiteDropdownItem(context.TargetNode, targetOption);
            }
            catch (Exception ex)
            {
                _telemetryService.SendExceptionAsync(ex).DoNotAwait();
                return false;
            }
        }

        /// <summary>
        /// Follows the same flow as the simple dropdown, but uses the multi-select item-listing and
        /// selection scripts.
        /// </summary>
        private async Task<bool> TryExecuteMultiDropdownAsync(IExecutionContext context, CancellationToken token)
        {
            try
            {
                var options = await _semaJsRunnerService.GetNetSuiteMultiDropdownItems(context.TargetNode);
                if (options.IsNullOrEmpty() || token.IsCancellationRequested)
                {
                    return false;
                }

                var valueMatchingRequest = context.CreateValueMatchingRequest(options);
                var targetOption = await _textItemMatchingService.GetSemanticMatchAsync(valueMatchingRequest, token);

                if (targetOption.IsNullOrEmpty() || !options.Contains(targetOption) || token.IsCancellationRequested)
                {
                    return false;
                }

                return await _semaJsRunnerService.SelectNetSuiteMultiDropdownItem(context.TargetNode, targetOption);
            }
            catch (Exception ex)
            {
                _telemetryService.SendExceptionAsync(ex).DoNotAwait();
                return false;
            }
        }

        /// <summary>
        /// Drives a popup picker in steps: click the field centre, type the source value, and wait
        /// for the popup to leave its Searching state. If that state calls for it, the method then
        /// clicks the semantically matched item found in the popup.
        /// </summary>
        private async Task<bool> TryExecutePopupDropdownAsync(IExecutionContext context, CancellationToken token)
        {
            try
            {
                await _activityActionService.ClickAsync(
                    ActivityActionHelpers.GetClickData(
                        context.TargetNode,
                        InputMethod.WinMessages,
                        NPosition.Center,
                        0,
                        0,
                        CursorMotionType.Instant),
                    token);

                if (token.IsCancellationRequested)
                {
                    return false;
                }

                var value = context.Matching.SourceElement.Value;
                // When there is no value to type, the click alone counts as success.
                if (string.IsNullOrWhiteSpace(value))
                {
                    return true;
                }

                await _activityActionService.TypeIntoAsync(
                    ActivityActionHelpers.GetTypeIntoData(context.TargetNode, InputMethod.WinMessages, value),
                    token);

                if (token.IsCancellationRequested)
                {
                    return false;
                }

                var popupState = await WaitForPopupStateChangeAsync(context, token);

                if (token.IsCancellationRequested)
                {
                    return false;
                }

                // Completed is treated as success without picking an item, while None and Invalid
                // count as failure. Any other state falls through to listing and clicking an item.
                if (popupState == NetSuitePopupDropdownState.Completed)
                {
                    return true;
                }
                else if (popupState == NetSuitePopupDropdownState.None || popupState == NetSuitePopupDropdownState.Invalid)
                {
                    return false;
                }

                // A new id is created for each call. It is passed to the item query and reused in
                // the selector below, which ties the element being searched for to this request.
                var requestId = Guid.NewGuid().ToString();
                var options = await _semaJsRunnerService.GetNetSuitePopupDropdownItems(context.TargetNode, requestId);
                if (options.IsNullOrEmpty() || token.IsCancellationRequested)
                {
                    return false;
                }

                var valueMatchingRequest = context.CreateValueMatchingRequest(options);
                var targetOption = await _textItemMatchingService.GetSemanticMatchAsync(valueMatchingRequest, token);
                if (string.IsNullOrWhiteSpace(targetOption))
                {
                    return false;
                }

                // The search is rooted at the target's frame parent, or at the target application
                // when the node has no frame parent.
                var parent = _driverService.GetFrameParent(context.TargetNode) ?? context.TargetApp;

                if (string.IsNullOrWhiteSpace(targetOption))
                {
                    return false;
                }

                // Array.IndexOf returns the first equal entry, so when option texts are duplicated
                // the first one is clicked. A result of -1 means the match text is not among the
                // options.
                var selectedItemIndex = Array.IndexOf(options, targetOption);
                if (selectedItemIndex == -1)
                {
                    return false;
                }

                // For example, requestId "abc" and index 2 give the selector <webctrl
                // data-uipath-semantic-item-id='abc:2' />.
                var itemId = $"{requestId}:{selectedItemIndex}";
                var selector = $"<webctrl data-uipath-semantic-item-id='{itemId}' />";

                var selectorData = new PartialSelectorData { FindAll = false };
                ((SelectorData)selectorData).Selector = selector;

                var uiNodes = await _driverAsyncService.MultiFindAsync(
                    parent,
                    new ISelectorData[] { selectorData },
                    NWaitForReady.Complete,
                    NElementVisibility.Interactive,
                    0,
                    token);

                // Only the first node found is clicked.
                var node = uiNodes.GetNodes();
                if (node is null || node.Length == 0)
                {
                    return false;
                }

                if (token.IsCancellationRequested)
                {
                    return false;
                }

                await _activityActionService.ClickAsync(
                    ActivityActionHelpers.GetClickData(
                        node[0],
                        InputMethod.WinMessages,
                        NPosition.Center,
                        0,
                        0,
                        CursorMotionType.Instant),
                    token);

                if (token.IsCancellationRequested)
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                _telemetryService.SendExceptionAsync(ex).DoNotAwait();
                return false;
            }
        }

        /// <summary>
        /// Reads the popup state by script after a 20 ms delay on each pass. The lambda returns
        /// false only while the state is Searching, and true otherwise, including when cancellation
        /// was requested before the query. Because result is overwritten on every pass, the method
        /// returns the last state read, or None if no query ran.
        /// </summary>
        private async Task<NetSuitePopupDropdownState> WaitForPopupStateChangeAsync(IExecutionContext context, CancellationToken token)
        {
            var result = NetSuitePopupDropdownState.None;

            await Retry<bool>.DoAsync(
                async () =>
                {
                    if (token.IsCancellationRequested)
                    {
                        return true;
                    }

                    await Task.Delay(20, token);
                    result = await _semaJsRunnerService.GetNetSuitePopupDropdownState(context.TargetNode);

                    if (result == NetSuitePopupDropdownState.Searching)
                    {
                        return false;
                    }
                    return true;
                },
                0,
                0,
                33,
                false);

            return result;
        }
    }
}
