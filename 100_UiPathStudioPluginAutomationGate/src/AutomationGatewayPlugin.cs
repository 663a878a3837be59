/*
 * Studio plugin that, once every plugin service is registered, hands the process's command-line
 * arguments to an automation start handler, and stops the gateway service when disposed. The
 * constructor only stores the injected services and Initialize completes at once, so the real work
 * happens when NotifyAllPluginServicesRegistered calls TryHandleCommandLine.
 */
using System;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Plugin;
using UiPath.Studio.Plugin.AutomationGateway.Configuration;
using UiPath.Shared;
using UiPath.Studio.Plugin.AutomationGateway.Services;

namespace UiPath.Studio.Plugin.AutomationGateway
{
    public sealed class AutomationGatewayPlugin : PluginBase, IStudioPluginRegistrationObserver
    {
        public AutomationGatewayPlugin(
            IApplicationInfoService applicationInfoService,
            IAutomationGatewayService automationService,
            ICommandLineService commandLineService,
            IAutomationStartCommandLineHandler commandLineHandler,
            IServiceLocator locator)
            : base(applicationInfoService)
        {
            _locator = locator;

            _automationService = automationService;
            _commandLineService = commandLineService;
            _commandLineHandler = commandLineHandler;
        }

        public override string Name => $"{nameof(AutomationGatewayPlugin)}";
        public override Version Version => new("1.0");

        
        protected override Task Initialize() => Task.FromResult(true);

        /// <summary>
        /// Called after all plugin services are registered, so the argument exposer can be resolved
        /// from the locator at this point.
        /// </summary>
        public void NotifyAllPluginServicesRegistered()
        {
            TryHandleCommandLine();
        }

        protected override void Dispose(bool disposing)
        {
            // Repeated Dispose calls return here, so the gateway service is stopped at most once.
            if (_isDisposed)
            {
                return;
            }

            // The gateway service is stopped only on an explicit dispose, not when disposing is
            // false.
            if (disposing)
            {
                _automationService.Stop();
            }

            base.Dispose(disposing);
            _isDisposed = true;
        }

        private void TryHandleCommandLine()
        {
            // Nothing is done when the application info service passed to the base reports
            // command-line mode.
            if (_applicationInfoService.IsCommandLine)
            {
                return;
            }
            
            try
            {
                // Any failure resolving the arguments or running the handler is traced and
                // swallowed, so the registration notification never throws.
                var args = _locator.ResolveType<ICommandLineArgumentsExposer>().Arguments;
                _commandLineHandler.TryExecute(args, _commandLineService.ExecutionContext);
            }
            catch (Exception e)
            {
                e.Trace();
            }
        }
        private readonly IServiceLocator _locator;
        private readonly IAutomationGatewayService _automationService;
        private readonly ICommandLineService _commandLineService;
        private readonly IAutomationStartCommandLineHandler _commandLineHandler;
        private bool _isDisposed;
    }
}
