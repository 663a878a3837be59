/*
 * Carries out Legacy Studio's own close and open-project requests on the UI dispatcher, bringing
 * the main window to the front first in both cases. Close shuts the application down only after
 * the current project closes successfully. OpenProjectInLegacyStudio reports true once the
 * open-path call completes.
 */
using System.Diagnostics;
using System.Windows;
using UiPath.Studio.App.Desktop.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.LegacyStudio;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Desktop.Wrappers;

namespace UiPath.Studio.Shell.Ipc;

internal sealed class LegacyStudioOperations : ILegacyStudioOperations
{
    private readonly IDispatcherService _dispatcherService;
    private readonly IOpenCloseCommandsService _openCloseCommandService;
    private readonly IApplication _application;
    private readonly IApplicationWindowStateService _windowStateService;

    public LegacyStudioOperations(
        IDispatcherService dispatcherService,
        IOpenCloseCommandsService openCloseCommandService,
        IApplication application,
        IApplicationWindowStateService windowStateService)
    {
        _dispatcherService = dispatcherService;
        _openCloseCommandService = openCloseCommandService;
        _application = application;
        _windowStateService = windowStateService;
    }

    public async Task<bool?> Close(bool force)
    {
        Trace.TraceInformation("Closing...");
        var result = await _dispatcherService.InvokeAsync(async () =>
        {
            await _windowStateService.BringMainWindowToFront();

            // If closing the current project fails, false is returned and ShutDown is skipped. The
            // force flag is passed in the close arguments.
            if (!await _openCloseCommandService.TryCloseCurrentProject(new(force)))
            {
                return false;
            }

            _application.ShutDown();
            return true;
        });

        return result;
    }

    public async Task<bool?> OpenProjectInLegacyStudio(string projectPath)
    {
        Trace.TraceInformation("Opening project..." + projectPath);
        await _dispatcherService.InvokeAsync(async () =>
        {
            await _windowStateService.BringMainWindowToFront();
            await _openCloseCommandService.OpenPath(projectPath);
        });

        // True is returned whatever OpenPath did, because its outcome is not inspected; exceptions
        // from the dispatched work still propagate through the await.
        return true;
    }
}
