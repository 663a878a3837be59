/*
 * Gets dropdown items for browser targets through a script running in the page. A web-select run
 * starts before the dropdown is opened, the page is polled until the script and the loading
 * timeouts allow it to stop, and then the run is ended to collect the items. The run id and the
 * items go into context.DropdownData with the web-based execution type. Errors inside the
 * detection are logged and caught in two nested layers, so a detection failure reaches
 * ExecuteAsync as an empty result and it returns false. OpenDropdownAsync is virtual and
 * ExecutionUtilsService is protected, so subclasses can change how the list is opened.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Execution.Engine.Models;
using UiPath.Semantic.Activities.Execution.Services.Contracts;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Utils;

namespace UiPath.Semantic.Activities.Execution.Strategies
{
    [ExecutionStrategy("GetWebSelectItemsStrategy.V1")]
    internal class GetWebSelectItemsStrategy : IStrategy
    {
        private readonly ISemaJsRunnerService _jsRunner;
        private readonly IDriverBrowserService _driverBrowserService;
        private readonly Config _config;
        private readonly ITaggedLogger _logger;

        public GetWebSelectItemsStrategy(
            ISemaJsRunnerService jsRunner,
            IConfigService configService,
            IDriverBrowserService browserService,
            IExecutionActionService executionUtilsService,
            ITaggedLoggerFactory factory)
        {
            ExecutionUtilsService = executionUtilsService;
            _jsRunner = jsRunner;
            _driverBrowserService = browserService;
            // Config is fetched once, here in the constructor. Its Web timeouts are then read on
            // every detection.
            _config = configService.Get();

            factory.TryCreate(nameof(GetWebSelectItemsStrategy), out _logger);
        }

        protected IExecutionActionService ExecutionUtilsService { get; }

        public virtual async Task<bool> ExecuteAsync(IExecutionContext context, CancellationToken token)
        {
            if (!context.IsBrowser)
            {
                return false;
            }

            await ExecutionUtilsService.TryClearFocusAsync(context, token);
            var (itemsToNameMap, runId) = await TryGetItemsAsync(context, token);

            // A null detection result makes the tuple access in TryGetItemsAsync throw inside its
            // try. That exception is caught and becomes an empty array, which ends here.
            if (itemsToNameMap == null || itemsToNameMap.Length == 0 || string.IsNullOrWhiteSpace(runId))
            {
                return false;
            }

            context.DropdownData.ExecutionType = DropdownExecutionType.WebBased;
            context.DropdownData.RunId = runId;
            context.DropdownData.Items = itemsToNameMap;

            return true;
        }

        protected virtual async Task<bool> OpenDropdownAsync(IExecutionContext context, CancellationToken token)
        {
            if (!await ExecutionUtilsService.TryOpenDropDownAsync(context, token))
            {
                return false;
            }

            // Cancellation is checked only after a successful open. A failed open returns false
            // without checking it.
            token.ThrowIfCancellationRequested();
            return true;
        }

        private async Task<(string[] items, string runId)> TryGetItemsAsync(IExecutionContext context, CancellationToken token)
        {
            try
            {
                // The source element's value is the text the caller wants. It is used only to end
                // polling early once that exact item appears.
                var valueToMatch = context.Matching.SourceElement.Value;
                var webDropdownDetectionResult = await RunWebDropdownDetectionAsync(context, valueToMatch, token);

                return (webDropdownDetectionResult.Items, webDropdownDetectionResult.Id);
            }
            catch (Exception ex)
            {
                _logger.Exception(ex);
                return (Array.Empty<string>(), default);
            }
        }

        private async Task<WebDropDownDetectionResult> RunWebDropdownDetectionAsync(IExecutionContext context, string valueToMatch, CancellationToken token)
        {
            try
            {
                return await GetWebDropdownDetectionResultAsync(context, valueToMatch, token);
            }
            catch (Exception ex)
            {
                _logger.Exception(ex);
            }

            return null;
        }

        private async Task<WebDropDownDetectionResult> GetWebDropdownDetectionResultAsync(IExecutionContext context, string valueToMatch, CancellationToken token)
        {
            // The monitor stays alive until this method returns, so it covers the open, the
            // polling and TryEndWebSelect.
            using var webRequestMonitor = new WebRequestsMonitorScope(_driverBrowserService, context.TargetApp);
            // The web-select run has to begin before opening so the script can record items as
            // they appear. TryEndWebSelect below is reached even if opening fails.
            // Combo boxes are detected by layout; a field with no stored form element type is an
            // input.
            var isComboBox = context.TypedBag.Get("FormElementType", FormElementType.Input) == FormElementType.Dropdown;
            var runId = await _jsRunner.TryBeginWebSelect(context.TargetNode, isComboBox);
            string[] items = null;

            var opened = await OpenDropdownAsync(context, token);
            // The target may be refreshed after opening. targetNode is read after the refresh, so
            // polling and ending the run use that node, while the run was begun on the earlier
            // one.
            ExecutionUtilsService.RefreshTargetIfNeeded(context);

            var targetNode = context.TargetNode;

            // A web request seen while the items load marks the list as lazily loaded.
            var isWebRequestDetected = false;
            // When opening fails, there is no polling and the run is ended at once, which may give
            // few or no items.
            if (opened)
            {
                var minTimeoutMs = _config.Web.DropdownMinLoadingTimeoutMs;
                var maxTimeoutMs = _config.Web.DropdownMaxLoadingTimeoutMs;
                var stopwatch = Stopwatch.StartNew();

                // Each pass waits 10 ms first. Returning false keeps polling and returning true
                // stops. The limit argument comes from DropdownMaxLoadingTimeoutMs.
                await Retry<bool>.DoAsync(async () =>
                {
                    token.ThrowIfCancellationRequested();
                    await Task.Delay(10, token);

                    var hasWebRequestsInFlightNow = webRequestMonitor.HasAnyWebRequestsInFlight();

                    if (hasWebRequestsInFlightNow)
                    {
                        isWebRequestDetected = true;
                    }

                    // While the page script still asks to continue, polling goes on whatever the
                    // timeouts say.
                    if (await _jsRunner.ShouldContinueWebSelect(targetNode, hasWebRequestsInFlightNow))
                    {
                        return false;
                    }

                    // The minimum window applies only while no web request has been seen. For
                    // example, with a minimum of 500, at 200 ms with no requests and the value not
                    // yet detected, polling continues; at 600 ms it stops. Once any request has
                    // been seen, this window is skipped.
                    var isWithinMinLoadingTimeout = !isWebRequestDetected && stopwatch.ElapsedMilliseconds < minTimeoutMs;

                    if (isWithinMinLoadingTimeout && !await HasExactMatchAsync(targetNode, valueToMatch))
                    {
                        return false;
                    }

                    return true;
                }, maxTimeoutMs, 0);
            }

            items = await _jsRunner.TryEndWebSelect(targetNode);

            // The last flag is always false on this path.
            return new WebDropDownDetectionResult(runId, items, isWebRequestDetected, false);
        }

        private async Task<bool> HasExactMatchAsync(IUiNodeX targetNode, string valueToMatch)
        {
            var itemsNow = await _jsRunner.GetDetectedItems(targetNode);
            // This is an exact Contains check on the items detected so far. No fuzzy matching is
            // done here.
            return itemsNow.Contains(valueToMatch);
        }
    }
}
