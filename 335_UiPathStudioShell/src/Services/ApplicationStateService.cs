/*
 * Exposes shell application state on top of ApplicationStateServiceBase. IsRestricted asks the
 * license service on every read, and AllowFileOperations mirrors the execution manager's
 * availability. Because AllowFileOperations is computed rather than stored, the constructor
 * subscribes to ExecutionStateChanged and re-raises property change notifications so that bound
 * views read it again.
 */
using System;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Core.CommonServices;
using UiPath.Studio.Shell.Licensing;

namespace UiPath.Studio.Shell.Services
{
    public sealed class ApplicationStateService : ApplicationStateServiceBase
    {
        private readonly IExecutionManagerService _executionManagerService;
        private readonly IShellLicenseService _shellLicenseService;

        public ApplicationStateService(
            IExecutionManagerService executionManager,
            IProjectService projectService,
            IShellLicenseService licenseInfoService) : base(projectService)
        {
            _executionManagerService = executionManager;
            _shellLicenseService = licenseInfoService;

            _executionManagerService.ExecutionStateChanged += ExecutionManagerServiceExecutionStateChanged;
        }

        #region Public methods
        public override bool IsRestricted => _shellLicenseService.IsRestricted();

        public override bool AllowFileOperations => _executionManagerService.IsAvailable;

        public override async Task Shutdown()
        {
            try
            {
                // Sends ExecutionCommand.None before the base shutdown. An exception here is only
                // traced, so base.Shutdown still runs.
                await _executionManagerService.ProcessExecutionCommand(ExecutionCommand.None, null, null);
            }
            catch (Exception ex)
            {
                ex.Trace();
            }
            await base.Shutdown();
        }

        #endregion

        #region Private methods
        void ExecutionManagerServiceExecutionStateChanged(object sender, ExecutionStateChangedEventArgs e)
        {
            // AllowEditOperations comes from the base class and is notified here as well, so
            // listeners re-evaluate both flags after any execution state change.
            OnPropertyChanged(nameof(AllowFileOperations));
            OnPropertyChanged(nameof(AllowEditOperations));
        }

        #endregion
    }
}
