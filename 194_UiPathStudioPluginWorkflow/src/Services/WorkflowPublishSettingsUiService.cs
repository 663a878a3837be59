/*
 * Replaces the publish confirmation step with a modal settings window. The window is built and
 * shown on the dispatcher, filled from the settings model before it appears, and its dialog result
 * decides whether GetSettings returns that model or null.
 */
using System;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.Plugin.Workflow.Publish;
using UiPath.Studio.Plugin.Workflow.Publish.Services;
using UiPath.Studio.ProjectPackager.Publish.Models;
using UiPath.Studio.ProjectPackager.Publish.Services;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    internal class WorkflowPublishSettingsUiService : WorkflowPublishSettingsService
    {
        private readonly IWizardUiBuilderService _wizardUiBuilderService;
        private readonly IWindowFactory _windowFactory;
        private readonly IDispatcherService _dispatcherService;

        public WorkflowPublishSettingsUiService(IWizardUiBuilderService wizardUiBuilderService,
            IWindowFactory windowFactory,
            IPublishSettingsService publishSettingsService,
            IDispatcherService dispatcherService,
            IPublishSettingsFeedUpdater publishSettingsFeedUpdater, IProjectVersionService projectVersionService) : base(publishSettingsService, projectVersionService, publishSettingsFeedUpdater)
        {
            _wizardUiBuilderService = wizardUiBuilderService;
            _windowFactory = windowFactory;
            _dispatcherService = dispatcherService;
        }

        protected override Task<bool?> GetUserInput(ProjectPublishSettings model)
        {
            // Creating and showing a window has to happen on the UI thread, so the whole sequence
            // is marshalled through the dispatcher. The task completes with the dialog's result.
            return _dispatcherService.InvokeAsync<bool?>(async () =>
            {
                var publishWindow = new WorkflowPublishSettingsWindow();

                // The wizard is populated before the window is shown, so it opens showing the
                // model's values. Edits made in it go into the same model that GetSettings
                // returns.
                await _wizardUiBuilderService.PopulateWizard(publishWindow, model);

                var window = _windowFactory.CreateWithWindowFactory(() => publishWindow);

                // Showing the window modally blocks until it closes. A true result keeps the
                // settings; false or null makes GetSettings return null.
                return window.ShowDialog();
            });
        }
    }
}
