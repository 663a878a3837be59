/*
 * Attaches the driver's debugger to a browser node for the lifetime of a disposable scope. When
 * the browser extension is installed, it also waits for the debugging infobar to appear and
 * records whether it was found. AttachAsync may run only once after a successful attach; if the
 * driver reports no support, nothing is stored and a later call is allowed. Dispose detaches only
 * a node that was actually attached. IsBannerVisible is set only by the banner wait.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.Semantic.Activities.Services
{
    internal class BrowserDebuggerScope : IBrowserDebuggerScope
    {
        /// <summary>
        /// These are driver selectors: &amp;quot; is an escaped quote, and the trailing * lets the
        /// infobar title match by prefix. Edge's banner is found through its container element
        /// first.
        /// </summary>
        private const string ChromeDebuggerBannerSelector = "<ctrl name='Infobar' role='dialog' text='&quot;UiPath Web Automatio*' />";
        private const string EdgeDebuggerBannerSelector = "<ctrl name='Infobar Container' role='grouping' /><ctrl name='Infobar: &quot;UiPath Web Automation*' role='dialog' />";

        private readonly IDriverBrowserService _driverBrowserService;
        private readonly IDriverService _driverService;
        private readonly IDriverExtensionService _driverExtensionService;
        /// <summary>
        /// Set only when AttachDebugger reports support. Both IsAttached and Dispose depend on it.
        /// </summary>
        private IUiNodeX _attachedNodeX;

        public BrowserDebuggerScope(
            IDriverBrowserService driverBrowserService,
            IDriverService driverService,
            IDriverExtensionService driverExtensionService)
        {
            _driverBrowserService = driverBrowserService;
            _driverService = driverService;
            _driverExtensionService = driverExtensionService;
        }
        
        public bool IsAttached => _attachedNodeX != null;

        public bool IsBannerVisible { get; private set; }

        public async Task<bool> AttachAsync(IUiNodeX nodeX, CancellationToken token)
        {
            if (IsAttached)
            {
                throw new InvalidOperationException("The scope is already attached to a node");
            }

            var isDebuggerSupported = _driverBrowserService.AttachDebugger(nodeX);

            if (isDebuggerSupported)
            {
                _attachedNodeX = nodeX;
            }

            // At this point this is true exactly when isDebuggerSupported is true, so the banner
            // wait runs only after a successful attach.
            if (IsAttached)
            {
                await WaitDebuggerBannerAsync(token);
            }

            return isDebuggerSupported;
        }

        public void Dispose()
        {
            if (!IsAttached)
            {
                return;
            }

            // Detaches the same node that AttachAsync stored.
            _driverBrowserService.DetachDebugger(_attachedNodeX);
        }

        private async Task WaitDebuggerBannerAsync(CancellationToken token)
        {
            var browserType = _driverService.GetBrowserType(_attachedNodeX);
            var extensionStatus =
                await _driverExtensionService.GetExtensionInstallationStatusAsync(
                    browserType.GetExtensionType());
            
            // Without the installed extension, the banner search is skipped and the banner is
            // recorded as not visible.
            if (extensionStatus != ExtensionInstallationStatus.Installed)
            {
                IsBannerVisible = false;
                return;
            }

            var topParent = _driverService.GetTopParent(_attachedNodeX);
            // If no top parent or no banner is found, IsBannerVisible keeps its current value,
            // which is false for a new scope.
            if (topParent == null)
            {
                return;
            }
            
            var infobarNode = _driverService.FindFirstDescendant(
                topParent,
                GetDebuggerBannerSelector(browserType),
                3000);

            if (infobarNode == null)
            {
                return;
            }

            IsBannerVisible = true;
            // A cancelled token makes this delay throw out of AttachAsync after the node is
            // already stored, so disposing the scope still detaches the debugger.
            await Task.Delay(333, token);
        }

        /// <summary>
        /// Edge gets its own selector; every other browser type uses the Chrome one.
        /// </summary>
        private static string GetDebuggerBannerSelector(NBrowserType browserType)
        {
            return browserType switch
            {
                NBrowserType.Edge => EdgeDebuggerBannerSelector,
                _ => ChromeDebuggerBannerSelector
            };
        }
    }
}
