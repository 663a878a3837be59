/*
 * Drives row creation in an SAP Fiori table in the browser. BeginExecution loads the Fiori
 * selector configuration once per instance, waits for the table to stop being busy, expands it
 * through its "more" control and caches the create button. AddNewRow clicks that button and
 * repeats the wait-and-expand steps, and EndExecution drops the cached button. BeginExecution must
 * run before AddNewRow; until it does, the button field is null and no row is added. Readiness is
 * checked through JavaScript, and both controls are found by trying configured selectors in order
 * beneath the table node.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Frameworks.SAP.Models;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.API.Models;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Contracts.ActivityActions;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Models;
using UiPath.UIAutomationNext.Models.ActivityActions;
using UiPath.UIAutomationNext.Utils;

namespace UiPath.Semantic.Activities.Frameworks.SAP.Execution
{
    internal class SAPFioriTableExecution : SAPTableExecutionStrategy
    {
        /// <summary>
        /// Set by BeginExecution and cleared by EndExecution. While it is null, no create control
        /// was found and AddNewRow refuses to add rows.
        /// </summary>
        private IUiNodeX _createButton;
        /// <summary>
        /// Loaded on the first BeginExecution and kept for the instance's lifetime, because
        /// EndExecution does not reset it.
        /// </summary>
        private SAPFioriTableConfig _fioriTableConfig;

        public SAPFioriTableExecution(IDriverService driverService, IDOMExtractorService domExtractorService, IActivityActionService actionService, ISemaJsRunnerService jsRunnerService, ITaggedLoggerFactory loggerFactory, IDriverBrowserService driverBrowserService, IServerConfigurationService configurationService) 
            : base(driverService, domExtractorService, actionService, jsRunnerService, loggerFactory, driverBrowserService, configurationService)
        {
        }

        protected override async Task BeginExecution(CancellationToken token)
        {
            if (_fioriTableConfig == null)
            {
                var fioriConfigData = await ConfigurationService.GetAsync<SapConfiguration>(ServerConfigurationKey.SAPConfig, token);
                // A configuration without a Fiori section yields an empty config whose selector
                // arrays are null, so no create or more control is ever found.
                _fioriTableConfig = fioriConfigData.FioriTableConfig ?? new SAPFioriTableConfig();
            }
            await WaitForReady(ExecutingTable, token);
            await ClickOnMoreIfNeeded(token);
            // Looked up after the expansion above, so the search runs against the table in its
            // expanded state.
            _createButton = GetTargetElement(ExecutingTable.Node, _fioriTableConfig?.CreateRowSelectors);
            Logger.Verbose?.Write($"Begin Execution - Found create button: {_createButton != null}");
            
        }

        protected override Task EndExecution(CancellationToken token)
        {
            Logger.Verbose?.Write("End Execution");
            _createButton = null;
            return Task.CompletedTask;
        }

        protected override async Task<bool> AddNewRow(CancellationToken token)
        {
            if (_createButton == null)
            {
                return false;
            }

            Logger.Verbose?.Write("Click create/add button.");
            await ActionService.ClickAsync(new ClickData {NodeX = _createButton, ClickType = NClickType.Single, InputMethod = InputMethod.FullSimulation}, token);
            // Lets requests started by the click finish before readiness is polled again.
            if (RequestsMonitorScope != null)
            {
                await RequestsMonitorScope.WaitForRequests(token);
            }
            
            await WaitForReady(ExecutingTable, token);
            token.ThrowIfCancellationRequested();

            // False when ClickOnMoreIfNeeded used all ten clicks or has no config, which stops
            // further row adding.
            if (!await ClickOnMoreIfNeeded(token))
            {
                return false;
            }
            
            return true;
        }

        private Task<bool> WaitForReady(DOMRawUiNodeElement executingTable, CancellationToken token)
        {
            return Retry<bool>.DoAsync(async () =>
            {
                var isBusy = await JsRunnerService.IsSapFioriBusy(executingTable.Node);
                Logger.Verbose?.Write($"IsBusy: {isBusy}");
                // A busy page counts as not ready without querying the table itself.
                if (isBusy)
                {
                    return false;
                }
                var isReady = await JsRunnerService.IsSapFioriTableReady(executingTable.Node);
                token.ThrowIfCancellationRequested();
                Logger.Verbose?.Write($"IsTableReady: {isReady}");
                return isReady;
            }, 10000, 0);
        }

        private async Task<bool> ClickOnMoreIfNeeded(CancellationToken token)
        {
            if (_fioriTableConfig == null)
            {
                return false;
            }

            // Caps the clicks at ten. For example, if the control disappears after three clicks,
            // the counter ends at 7, the loop breaks, the extra request wait below runs and the
            // method returns true.
            int maxIterationCount = 10;
            do
            {
                var openMoreButton = GetTargetElement(ExecutingTable.Node, _fioriTableConfig?.OpenMoreSelectors);
                if (openMoreButton == null)
                {
                    break;
                }

                var visibility = DriverService.GetVisibility(openMoreButton);
                // An invisible control is scrolled to once and checked again. If it is still not
                // visible, expansion stops as if no control existed.
                if (visibility == NodeVisibility.Hidden || visibility == NodeVisibility.DoesNotExist || visibility == NodeVisibility.OutOfView)
                {
                    Logger.Verbose?.Write($"Found MORE Button that is invisible.");
                    DriverService.TryScrollIntoView(openMoreButton);
                    visibility = DriverService.GetVisibility(openMoreButton);
                    if (visibility == NodeVisibility.Hidden || visibility == NodeVisibility.DoesNotExist || visibility == NodeVisibility.OutOfView)
                    {
                        break;
                    }
                }

                await ActionService.ClickAsync(new ClickData {NodeX = openMoreButton, ClickType = NClickType.Single, InputMethod = InputMethod.CursorOnTarget}, token);
                await WaitForReady(ExecutingTable, token);
                maxIterationCount--;

            } while (maxIterationCount > 0);

            // Runs only when at least one click was made and the limit was not reached. It is
            // skipped both with no clicks (counter 10) and with all ten used (counter 0).
            if (maxIterationCount > 0 && maxIterationCount < 10 && RequestsMonitorScope != null)
            {
                await RequestsMonitorScope.WaitForRequests(token);
                await WaitForReady(ExecutingTable, token);
            }

            // False only after ten clicks, even if the tenth click used up the control, since the
            // loop does not look for it again.
            return maxIterationCount != 0;
        }

        private IUiNodeX GetTargetElement(IUiNodeX tableNode, string[] possibleSelectors)
        {
            if (possibleSelectors == null)
            {
                return null;
            }
            // Selectors are tried in configured order and the first match wins. An empty array
            // yields null.
            foreach (var selector in possibleSelectors)
            {
                var foundChild = DriverService.FindFirstDescendant(tableNode, selector, 10);
                if (foundChild != null)
                {
                    Logger.Verbose?.Write($"Found node with selector: '{selector}'");
                    return foundChild;
                }
            }

            Logger.Verbose?.Write($"Node not found.");
            return null;
        }
    }
}
