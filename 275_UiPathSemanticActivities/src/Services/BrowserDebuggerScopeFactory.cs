/*
 * Creates a new BrowserDebuggerScope on each call, handing it the three driver services this
 * factory was built with. Each scope therefore has its own attach and banner state while sharing
 * the services.
 */
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Services
{
    internal class BrowserDebuggerScopeFactory: IBrowserDebuggerScopeFactory
    {
        private readonly IDriverBrowserService _driverBrowserService;
        private readonly IDriverService _driverService;
        private readonly IDriverExtensionService _driverExtensionService;

        public BrowserDebuggerScopeFactory(
            IDriverBrowserService driverBrowserService,
            IDriverService driverService,
            IDriverExtensionService driverExtensionService)
        {
            _driverBrowserService = driverBrowserService;
            _driverService = driverService;
            _driverExtensionService = driverExtensionService;
        }

        /// <summary>
        /// The caller owns the returned scope; disposing it is what detaches the debugger.
        /// </summary>
        public BrowserDebuggerScope CreateScope()
        {
            return new BrowserDebuggerScope(_driverBrowserService, _driverService, _driverExtensionService);
        }
    }
}
