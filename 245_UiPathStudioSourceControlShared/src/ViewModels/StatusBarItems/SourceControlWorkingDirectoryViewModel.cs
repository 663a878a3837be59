/*
 * Status bar button that names the repository folder of the current provider, shows the provider's
 * icon and opens the source control dashboard page when clicked. The tooltip is filled in later
 * with connection details fetched through the dispatcher, so registration does not wait for the
 * provider.
 */
using System;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.StatusBar.ViewModels;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.ViewModels.StatusBarItems
{
    public class SourceControlWorkingDirectoryViewModel<TSourceControl> : StatusBarButtonViewModel, ISourceControlStatusBarItemViewModel where TSourceControl : ISourceControlProvider
    {
        private readonly ICommandFactory _commandFactory;
        private readonly IDispatcherService _dispatcherService;
        private readonly IExtendedFileSystem _extendedFileSystem;
        private readonly IResourceIconsService _resourceIconsService;
        private readonly IRibbonManagementService _ribbonManagementService;
        private readonly ISourceControlService _sourceControlService;
        private readonly TSourceControl _sourceControlProvider;

        public SourceControlWorkingDirectoryViewModel(IResourceIconsService resourceIconsService,
                                                      ISourceControlService sourceControlService,
                                                      IRibbonManagementService ribbonManagementService,
                                                      IExtendedFileSystem extendedFileSystem,
                                                      IDispatcherService dispatcherService,
                                                      ICommandFactory commandFactory,
                                                      TSourceControl sourceControlProvider)
        {
            _resourceIconsService = resourceIconsService;
            _sourceControlService = sourceControlService;
            _ribbonManagementService = ribbonManagementService;
            _extendedFileSystem = extendedFileSystem;
            _dispatcherService = dispatcherService;
            _commandFactory = commandFactory;
            _sourceControlProvider = sourceControlProvider;
        }

        public override void OnItemRegistered()
        {
            // Only the last segment of the working folder is shown; for example,
            // C:\Projects\Invoices gives Invoices.
            Label = TryGetRepositoryFolder(_sourceControlProvider.WorkingFolder);
            IconBrush = _resourceIconsService.GetBrushFromKey(_sourceControlProvider.IconKey);
            Command = _commandFactory.CreateCommand(() =>
            {
                // The page key is read when the command runs, not when it is created.
                _ribbonManagementService.ShowDashboardPage(_sourceControlService.TeamPageKey);
            });

            // Queued on the dispatcher; the tooltip keeps its previous value until the connection
            // details arrive.
            _dispatcherService.BeginInvokeAsync((Action)(async () =>
            {
                var connectionDetails = await _sourceControlProvider.GetConnectionDetails();
                ToolTip = connectionDetails;
            }));
        }

        private string TryGetRepositoryFolder(string workingFolder)
        {
            // A null, empty or whitespace folder gives a null label rather than an exception.
            if (string.IsNullOrWhiteSpace(workingFolder))
            {
                return null;
            }

            try
            {
                return _extendedFileSystem.Path.GetFileName(workingFolder);
            }
            catch (Exception e)
            {
                // Path errors, such as invalid characters, are traced and also give a null label.
                e.Trace();
                return null;
            }
        }
    }
}
