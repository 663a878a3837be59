/*
 * Dialog view model for picking an unattended robot user, a machine and a connected machine
 * session from the current folder, with the picks chained: changing the user reloads compatible
 * machines, and changing the machine reloads its sessions. Each pick also has a text property; a
 * changed text is turned into an object by matching ToString against the current list. Loads run
 * as fire-and-forget tasks inside the busy service, and their exceptions are traced, so results
 * arrive later. Folder context changes requery the command, refresh the data and are re-raised
 * through ContextChanged. Refreshes do nothing unless IsUnattendedRobotSelected is true.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UiPath.Shared.Threading;
using UiPath.Studio.App.Desktop.Analytics;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Utils;
using UiPath.Studio.OnlineServices.Models;
using UiPath.Studio.Orchestrator.Folders.Models;
using UiPath.Studio.Orchestrator.Folders.Models.Dtos;
using UiPath.Studio.Orchestrator.Folders.Services;
using UiPath.Studio.Plugin.Workflow.Execution.Models;
using UiPath.Studio.Plugin.Workflow.Execution.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Execution.ViewModels.Interfaces;
using UiPath.Studio.Shared.ViewModels;
using ICommandFactory = UiPath.Studio.App.Desktop.MVVM.Commands.ICommandFactory;

namespace UiPath.Studio.Plugin.Workflow.Execution.ViewModels;

public sealed class UnattendedRobotViewModel : DialogViewModelBase, IUnattendedRobotViewModel
{
    private readonly IFoldersService _foldersService;
    private readonly IBusyService _busyService;
    private readonly IUrlService _urlService;
    private readonly IProjectService _projectService;
    private readonly ILiveStreamService _liveStreamService;

    private bool _isUnattendedRobotSelected;
    private RobotsFromFolderModel _unattendedRobotUser;
    private string _unattendedRobotUserName;
    private IEnumerable<RobotsFromFolderModel> _currentFolderUsers;
    private MachineDto _unattendedRobotMachine;
    private string _unattendedRobotMachineName;
    private IEnumerable<MachineDto> _currentFolderMachines;
    private MachineSessionRuntimeDto? _unattendedRobotConnectedMachine;
    private IEnumerable<MachineSessionRuntimeDto> _currentMachineRobots;
    private string _unattendedRobotConnectedMachineName;

    public UnattendedRobotViewModel(IFoldersService foldersService, IBusyService busyService, IUrlService urlService,
        IProjectService projectService, ICommandFactory commandFactory, ILiveStreamService liveStreamService)
        : base(commandFactory)
    {
        _foldersService = foldersService;
        _busyService = busyService;
        _urlService = urlService;
        _projectService = projectService;
        _liveStreamService = liveStreamService;
        // The command can run only while the folder context has a current item; the ContextChanged
        // handler below keeps that state current.
        ViewInOrchestratorCommand = _commandFactory.CreateCommand(OpenViewInOrchestratorUrl, () => _foldersService.Context?.CurrentItem != null)
            .WithAnalytics("RemoteDebugging_ViewInOrchestrator");

        _foldersService.ContextChanged += FoldersService_ContextChanged;
    }

    public bool IsUnattendedRobotSelected
    {
        get => _isUnattendedRobotSelected;
        set
        {
            // Toggling the mode re-notifies the three selections and the command so bound views
            // read them again.
            if (SetIfChanged(value, ref _isUnattendedRobotSelected))
            {
                OnPropertyChanged(nameof(UnattendedRobotUser));
                OnPropertyChanged(nameof(UnattendedRobotMachine));
                OnPropertyChanged(nameof(UnattendedRobotConnectedMachine));
                ViewInOrchestratorCommand.RaiseCanExecuteChanged();
            }
        }
    }

    public Command ViewInOrchestratorCommand { get; private set; }

    public RobotsFromFolderModel UnattendedRobotUser
    {
        get => _unattendedRobotUser;
        set => SetUnattendedRobotUser(value);
    }

    public string UnattendedRobotUserName
    {
        get => _unattendedRobotUserName;
        set
        {
            // Only an actual text change is resolved; SetSelectedItem then assigns the match,
            // clears the user on empty text, or leaves the user as is when nothing matches.
            if (SetIfChanged(value, ref _unattendedRobotUserName))
            {
                // For example, text "R1" with a user in CurrentFolderUsers whose ToString is "R1"
                // sets UnattendedRobotUser to it, which in turn reloads the machines for that
                // user.
                SetSelectedItem(value,
                    UnattendedRobotUser,
                    CurrentFolderUsers,
                    result => UnattendedRobotUser = result);
            }
        }
    }

    public IEnumerable<RobotsFromFolderModel> CurrentFolderUsers
    {
        get => _currentFolderUsers;
        private set => SetIfChanged(value, ref _currentFolderUsers);
    }

    public MachineDto UnattendedRobotMachine
    {
        get => _unattendedRobotMachine;
        set => SetUnattendedRobotMachine(value);
    }

    public string UnattendedRobotMachineName
    {
        get => _unattendedRobotMachineName;
        set
        {
            if (SetIfChanged(value, ref _unattendedRobotMachineName))
            {
                SetSelectedItem(value,
                    UnattendedRobotMachine,
                    CurrentFolderMachines,
                    result => UnattendedRobotMachine = result);
            }
        }
    }

    public bool IsLiveStreamEnabled
    {
        // Reads and writes go straight to the service; no PropertyChanged is raised here.
        get => _liveStreamService.IsEnabled;
        set
        {
            _liveStreamService.IsEnabled = value;
        }
    }

    public IEnumerable<MachineDto> CurrentFolderMachines
    {
        get => _currentFolderMachines;
        private set => SetIfChanged(value, ref _currentFolderMachines);
    }

    public MachineSessionRuntimeDto? UnattendedRobotConnectedMachine
    {
        get => _unattendedRobotConnectedMachine;
        // Unlike the user and machine setters, this one only stores the value and starts no
        // further load.
        set => SetIfChanged(value, ref _unattendedRobotConnectedMachine);
    }

    public string UnattendedRobotConnectedMachineName
    {
        get => _unattendedRobotConnectedMachineName;
        set
        {
            if (SetIfChanged(value, ref _unattendedRobotConnectedMachineName))
            {
                SetSelectedItem(value,
                    UnattendedRobotConnectedMachine,
                    CurrentMachineRobots,
                    result => UnattendedRobotConnectedMachine = result);
            }
        }
    }

    public IEnumerable<MachineSessionRuntimeDto> CurrentMachineRobots
    {
        get => _currentMachineRobots;
        private set => SetIfChanged(value, ref _currentMachineRobots);
    }

    /// <summary>
    /// Computed with no backing field, so SetUnattendedRobotMachine raises its change notification.
    /// </summary>
    public bool IsConnectedMachineRobotsEnabled => UnattendedRobotMachine != null && UnattendedRobotMachine.Scope != Scope.NonProduction;

    public event EventHandler ContextChanged;

    /// <summary>
    /// The snapshot holds the current objects themselves, while UpdateSettings stores clones of
    /// what it receives.
    /// </summary>
    public RemoteDebugOrchestratorSettings GetCurrentOrchestratorSettings()
    {
        return new RemoteDebugOrchestratorSettings()
        {
            User = UnattendedRobotUser,
            Machine = UnattendedRobotMachine,
            Robot = UnattendedRobotConnectedMachine
        };
    }

    /// <summary>
    /// Each object is set before its text, so the text equals the object's ToString and
    /// SetSelectedItem returns at once. Setting the user still starts an asynchronous machine
    /// reload, which can later clear the restored machine if it is not compatible with that user.
    /// Null settings clear all three picks.
    /// </summary>
    public void UpdateSettings(RemoteDebugOrchestratorSettings settings)
    {
        UnattendedRobotUser = settings?.User?.Clone();
        UnattendedRobotUserName = UnattendedRobotUser?.ToString();
        UnattendedRobotMachine = settings?.Machine?.Clone();
        UnattendedRobotMachineName = UnattendedRobotMachine?.ToString();
        UnattendedRobotConnectedMachine = settings?.Robot?.Clone();
        UnattendedRobotConnectedMachineName = UnattendedRobotConnectedMachine?.ToString();
    }

    public void RefreshFolderData(bool resetCurrentValues = false)
    {
        if (IsUnattendedRobotSelected)
        {
            // With no current folder item, or when a reset is asked for, the picks are cleared
            // through their text properties, which also clears the objects.
            if (_foldersService.Context?.CurrentItem == null || resetCurrentValues)
            {
                InitializeUnattendedRobotDefaults();
            }

            async Task RefreshFolderDataAsync()
            {
                var users = await _foldersService.GetUsersForCurrentFolderAsync();
                // A null robot id loads the folder's machines without filtering by user; users and
                // machines are assigned together, after both loads finish.
                var compatibleMachines = await GetCompatibleMachines(robotId: null);
                CurrentFolderUsers = users;
                CurrentFolderMachines = compatibleMachines;
            }

            RunAsyncWithBusyService(RefreshFolderDataAsync!).DoNotAwait();
        }
    }

    public void RefreshCurrentFolderUsers(string nameFilter, Action callback = null)
    {
        if (IsUnattendedRobotSelected)
        {
            // A user kept from a folder context that no longer has a current item is cleared
            // before the load.
            if (_foldersService.Context?.CurrentItem == null && UnattendedRobotUser != null)
            {
                UnattendedRobotUser = null;
            }

            async Task RefreshFolderUsersAsync()
            {
                var users = await _foldersService.GetUsersForCurrentFolderAsync(nameFilter);
                CurrentFolderUsers = users;
                // The callback runs only after the list is assigned; if the load throws, the
                // exception is traced and the callback is not run.
                callback?.Invoke();
            }

            RunAsyncWithBusyService(RefreshFolderUsersAsync!).DoNotAwait();
        }
    }

    public void RefreshCurrentFolderMachines(string nameFilter, Action callback = null)
    {
        if (IsUnattendedRobotSelected)
        {
            if (_foldersService.Context?.CurrentItem == null && UnattendedRobotMachine != null)
            {
                UnattendedRobotMachine = null;
            }

            async Task RefreshFolderMachinesAsync()
            {
                // Machines are filtered by the selected user's id, or not by user when no user is
                // chosen.
                var machines = await GetCompatibleMachines(UnattendedRobotUser?.Id, nameFilter);
                CurrentFolderMachines = machines;
                callback?.Invoke();
            }

            RunAsyncWithBusyService(RefreshFolderMachinesAsync!).DoNotAwait();
        }
    }

    public void RefreshCurrentMachineRobots(string nameFilter, Action callback = null)
    {
        // Sessions are listed per machine, so nothing is loaded until a machine is chosen.
        if (IsUnattendedRobotSelected && UnattendedRobotMachine != null)
        {
            if (_foldersService.Context?.CurrentItem == null && UnattendedRobotConnectedMachine != null)
            {
                UnattendedRobotConnectedMachine = null;
            }

            async Task RefreshMachineRobotsAsync()
            {
                // Filters by the project's target framework, the chosen user's id and the typed
                // name.
                var operatingSystems = await _foldersService.GetConnectedMachinesForCurrentFolderAsync(UnattendedRobotMachine.Id, _projectService.CurrentProject.TargetFramework, UnattendedRobotUser?.Id, nameFilter);
                CurrentMachineRobots = operatingSystems;
                callback?.Invoke();
            }

            RunAsyncWithBusyService(RefreshMachineRobotsAsync!).DoNotAwait();
        }
    }

    private async Task<IEnumerable<MachineDto>> GetCompatibleMachines(long? robotId, string nameFilter = null)
    {
        var machines = await _foldersService.GetMachinesForCurrentFolderAsync(robotId, nameFilter);
        // If there is no current project, the comparison is false and the filter below is applied.
        if (_projectService.CurrentProject?.TargetFramework == global::UiPath.Shared.TargetFramework.Portable)
        {
            return machines;
        }

        // Exclude Non-Production machines since they are not compatible with Windows Legacy and C# Modern.
        return machines.Where(m => m.Scope != Scope.NonProduction);
    }

    private void OpenViewInOrchestratorUrl()
    {
        var connection = _foldersService.Context?.ConnectionSettings;
        var folderItem = _foldersService.Context?.CurrentItem;
        var jobUrlTemplate = connection?.OnlineServicesUrls?.JobsPageUrlTemplate;
        // If the connection, the folder item or the URL template is missing, nothing is opened.
        if (connection == null || folderItem == null || jobUrlTemplate == null)
        {
            return;
        }

        // The folder id fills the template; for example, the template "jobs?f={0}" with id 5 gives
        // "jobs?f=5", which GetResourceUrl then resolves against the connection.
        var relativeFolderUrl = $"{string.Format(jobUrlTemplate, folderItem.Id)}";
        _urlService.OpenUrl(connection.GetResourceUrl(relativeFolderUrl));
    }

    private void FoldersService_ContextChanged(object sender, IFoldersContext e)
    {
        // Order: requery the command, refresh without resetting the picks, then tell listeners of
        // this view model.
        ViewInOrchestratorCommand.RaiseCanExecuteChanged();
        RefreshFolderData();

        ContextChanged?.Invoke(this, EventArgs.Empty);
    }

    private void SetUnattendedRobotUser(RobotsFromFolderModel user)
    {
        // Nothing is reloaded when the same user is assigned again.
        if (SetIfChanged(user, ref _unattendedRobotUser))
        {
            async Task RefreshUsersMachinesAsync()
            {
                var machines = await GetCompatibleMachines(UnattendedRobotUser?.Id);
                CurrentFolderMachines = machines;
                // If the selected machine is not among the new user's machines, clearing its text
                // empties the machine through SetSelectedItem, and that in turn empties the
                // session list and the connected machine.
                if (UnattendedRobotMachine != null && !CurrentFolderMachines.Any(m => m.Id == UnattendedRobotMachine.Id))
                {
                    UnattendedRobotMachineName = null;
                }
            }

            RunAsyncWithBusyService(RefreshUsersMachinesAsync!).DoNotAwait();
        }
    }

    private void SetUnattendedRobotMachine(MachineDto machine)
    {
        if (SetIfChanged(machine, ref _unattendedRobotMachine))
        {
            // Only machines outside the NonProduction scope have sessions to pick; a null or
            // NonProduction machine takes the else branch.
            if (UnattendedRobotMachine != null && UnattendedRobotMachine.Scope != Scope.NonProduction)
            {
                async Task RefreshMachineRobotConnectedMachineAsync()
                {
                    var operatingSystems = await _foldersService.GetConnectedMachinesForCurrentFolderAsync(UnattendedRobotMachine.Id, _projectService.CurrentProject.TargetFramework, UnattendedRobotUser?.Id);
                    CurrentMachineRobots = operatingSystems;
                    // A selected session is matched by SessionId; one that is no longer listed is
                    // cleared through its text.
                    if (UnattendedRobotConnectedMachine != null && !CurrentMachineRobots.Any(r => r.SessionId == UnattendedRobotConnectedMachine.SessionId))
                    {
                        UnattendedRobotConnectedMachineName = null;
                    }
                }

                RunAsyncWithBusyService(RefreshMachineRobotConnectedMachineAsync!).DoNotAwait();
            }
            else
            {
                // An empty list, not null, so bindings still get a collection.
                CurrentMachineRobots = new List<MachineSessionRuntimeDto>();
                UnattendedRobotConnectedMachineName = null;
            }

            OnPropertyChanged(nameof(IsConnectedMachineRobotsEnabled));
        }
    }

    private void InitializeUnattendedRobotDefaults()
    {
        // Clearing each text cascades: a null user reloads machines without a user filter, and a
        // null machine empties the session list.
        UnattendedRobotUserName = null;
        UnattendedRobotMachineName = null;
        UnattendedRobotConnectedMachineName = null;
    }

    /// <summary>
    /// The busy scope stays open until the awaited work finishes, and a null busy service just
    /// skips it. Exceptions are traced rather than rethrown, because callers discard the task with
    /// DoNotAwait.
    /// </summary>
    private async Task RunAsyncWithBusyService(Func<Task> func)
    {
        try
        {
            using (_busyService?.Begin(Studio.Plugin.Workflow.LocalizationResources.strings.ExpressionDropdown_Loading))
                await func.Invoke();
        }
        catch (Exception ex)
        {
            Trace.TraceError(ex.ToString());
        }
    }

    /// <summary>
    /// Resolves display text to an item with three outcomes. If the text already matches the
    /// current item's ToString, nothing changes. Null or empty text sets null. Otherwise the first
    /// available item whose ToString equals the text is set, and when there is none the current
    /// item is kept.
    /// </summary>
    private static void SetSelectedItem<T>(string value, T item, IEnumerable<T> availableItems, Action<T> setterFunc)
        where T : class
    {
        if (item?.ToString() == value)
            return;

        if (string.IsNullOrEmpty(value))
        {
            setterFunc.Invoke(null);
            return;
        }

        var newItem = availableItems?.FirstOrDefault(m => m.ToString() == value);
        if (newItem != null)
        {
            setterFunc.Invoke(newItem);
        }
    }
}
