/*
 * Asks the user whether to reload the project and then runs the reload. Confirm shows an OK/Cancel
 * information box and reports the choice. ReloadAsync runs the reloader on the dispatcher while a
 * busy indicator is active. Callers are expected to call Confirm first and call ReloadAsync only
 * when it returns true.
 */
using System;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Project.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Project;

namespace UiPath.Studio.Plugin.Workflow.Project.Services
{
    internal class ProjectReloadService : IProjectReloadService
    {
        private readonly IProjectReloader _projectReloader;
        private readonly IBusyService _busyService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IDispatcherService _dispatcherService;

        public ProjectReloadService(IProjectReloader projectReloader, IBusyService busyService,
            IMessageBoxService messageBoxService,
            IDispatcherService dispatcherService)
        {
            _projectReloader = projectReloader;
            _busyService = busyService;
            _messageBoxService = messageBoxService;
            _dispatcherService = dispatcherService;
        }

        /// <summary>
        /// Puts the reason into the localized title text. The OK button is labelled as Reload, and
        /// the Cancel button uses cancelLabel or the default caption when cancelLabel is null.
        /// </summary>
        public bool Confirm(string reason, string cancelLabel = null)
        {
            string message = string.Format(LocalizationResources.strings.WorkflowSettingChanged_DialogTitle, reason);
            return _messageBoxService.Information(message)
                .WithButtonSet(System.Windows.MessageBoxButton.OKCancel, new MessageBoxButtonCaptions
                {
                    Ok = LocalizationResources.strings.ReloadButton_Label,
                    Cancel = cancelLabel ?? LocalizationResources.strings.CancelButton
                })
                .Show().GetValueOrDefault();
        }

        public async Task ReloadAsync(bool saveProject)
        {
            // The whole reload is marshalled through the dispatcher service, so the busy indicator
            // and the reloader run in its context rather than on the caller's thread.
            await _dispatcherService.InvokeAsync(async () =>
            {
                // The using block ends the busy state even when ReloadAsync throws.
                using (_busyService.Begin(String.Empty))
                {
                    await _projectReloader.ReloadAsync(saveProject);
                }
            });
        }
    }
}
