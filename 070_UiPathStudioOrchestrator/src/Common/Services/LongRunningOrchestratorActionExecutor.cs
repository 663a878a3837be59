/*
 * Runs an async action while a busy indicator with the refresh message is shown, and turns any
 * exception it throws into an error message box instead of passing it to the caller.
 */
using System;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Orchestrator.LocalizationResources;

namespace UiPath.Studio.Orchestrator.Common.Services
{
    public class LongRunningOrchestratorActionExecutor : ILongRunningOrchestratorActionExecutor
    {
        private readonly IBusyService _busyService;
        private readonly IMessageBoxService _messageBoxService;

        public LongRunningOrchestratorActionExecutor(
            IBusyService busyService,
            IMessageBoxService messageBoxService)
        {
            _busyService = busyService;
            _messageBoxService = messageBoxService;
        }

        public async Task ExecuteAsync(Func<Task> actionAsync)
        {
            // A null action does nothing and shows no busy indicator.
            if (actionAsync == null)
                return;

            try
            {
                // The using block sits inside the try, so the busy scope is disposed before the
                // catch shows the error box, whether the action completes or throws.
                using (_busyService.Begin(strings.Resources_RefreshBusyMessage))
                {
                    await actionAsync.Invoke();
                }
            }
            catch (Exception ex)
            {
                // Only the message text is shown, and the exception is swallowed, so the caller's
                // task completes normally either way.
                _messageBoxService.ShowError(ex.Message);
            }
        }
    }
}
