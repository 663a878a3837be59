/*
 * Exposes Studio shell operations as automation gateway routes. These cover inspecting Studio
 * state, opening and closing a project and running it normally or in a child session. Outside the
 * Business profile they also cover listing and invoking Project Explorer context-menu commands.
 * Initialize resolves the services from the locator and must run before RegisterRoutes, which
 * reads the cached profile key. UI work is passed to the dispatcher while the request thread
 * blocks on the returned tasks, and each handler wraps its work in
 * InspectionResultUtilities.ToInspectionResult.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CSharp.RuntimeBinder;
using UiPath.Automation.Plugin.Shell.Satellite.Models;
using UiPath.Automation.Plugin.Shell.Satellite.Utilities;
using UiPath.Automation.Plugin.Workflow.Satellite.Models;
using UiPath.Studio.App.Collections;
using UiPath.Studio.App.Desktop.Commands;
using UiPath.Studio.App.Desktop.Console;
using UiPath.Studio.App.Desktop.ContextMenu;
using UiPath.Studio.App.Desktop.Trees;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Core.StudioApplication;
using UiPath.Studio.Plugin.AutomationGateway.Contracts;
using UiPath.Studio.Plugin.AutomationGateway.Contracts.Utilities;
using UiPath.Studio.Shell.ViewModels;
using BindingFlags = System.Reflection.BindingFlags;

namespace UiPath.Automation.Plugin.Shell.Satellite;

[ExcludeFromCodeCoverage]
public sealed class ShellAutomationSatellite : IAutomationSatellite
{
    /// <summary>
    /// These services are resolved once in Initialize and read by the route handlers, so no handler
    /// works before Initialize has run.
    /// </summary>
    private IProjectService _projectService;
    private IBusyService _busyService;
    private IProfile _currentProfile;
    private IDispatcherService _dispatcher;
    private IOpenCloseCommandsService _openCloseCommandService;

    private IExecutionManagerService _executionManager;

    private IAutomationSatelliteServiceLocator _satelliteServiceLocator;
    /// <summary>
    /// RegisterRoutes compares this key with "Business" to decide whether the Project Explorer
    /// routes exist; were RegisterRoutes called first, the key would be null and those routes would
    /// be registered.
    /// </summary>
    private string _currentProfileKey;
    private IStudioApplication _studioApplication;
    /// <summary>
    /// Set only by the LoadingCompleted handler and never reset; until then InspectStudioState
    /// reports Studio as busy.
    /// </summary>
    private bool _studioStarted;

    /// <summary>
    /// Builds one description per top-level Project Explorer node, listing the operations that
    /// node's context menu shows. The node list is read before dispatching, while opening and
    /// reading each menu happens on the dispatcher. The request thread blocks until the array is
    /// ready.
    /// </summary>
    private InspectionResult<ProjectExplorerMenuItemDescription[]>
        GetProjectExplorerItemsDescription(object parameters, bool simpleMode)
    {
        var _projectExplorerViewModel = _satelliteServiceLocator.ResolveService<ProjectExplorerViewModel>();
        var menuItems = _projectExplorerViewModel.Root.Children;
        var inspectionResult = InspectionResultUtilities
            .ToInspectionResult<ProjectExplorerMenuItemDescription[]>(
                () => RunAsyncOnDispatcher<ProjectExplorerMenuItemDescription[]>(
                    () =>
                    {
                        var projectExplorerMenuItemDescriptions = new List<ProjectExplorerMenuItemDescription>();
                        foreach (var item in menuItems)
                        {
                            var menuItem = new ProjectExplorerMenuItemDescription
                            {
                                Label = item.DisplayName,
                            };
                            // Opening the menu for just this node repopulates MenuItems, so they
                            // are read before the next iteration replaces them; entries of other
                            // types are dropped by OfType.
                            _projectExplorerViewModel.ContextMenuOpening(new List<object>{ item });
                            menuItem.Children = _projectExplorerViewModel.MenuItems.OfType<ContextMenuItemViewModel>()
                                .Select(x => new ProjectExplorerMenuItemOperationDescription()
                                {
                                    Name = x.Header,
                                    IsEnabled = x.IsEnabled,
                                    IsVisible = x.IsVisible
                                }).ToArray();
                            projectExplorerMenuItemDescriptions.Add(menuItem);
                        }

                        // Indexes are assigned after the whole list is built, depth first with one
                        // counter: two nodes with two operations each get 0, 1, 2 for the first
                        // node and its operations, and 3, 4, 5 for the second.
                        projectExplorerMenuItemDescriptions.WithIndex(new IndexGenerator());
                        return projectExplorerMenuItemDescriptions.ToArray();
                    }));
        return inspectionResult;
    }

    /// <summary>
    /// Finds a top-level node by exact display name and runs the context-menu operation whose
    /// header matches exactly, taking the first match when names repeat. Both names come from the
    /// route's {menuItemName} and {operationItemName} placeholders; a value that is not a string
    /// becomes null.
    /// </summary>
    private InspectionResult<GenericResultDescription>
        InvokeProjectMenuCommandByName(object parameters, bool simpleMode)
    {
        var menuItemName = ((dynamic)parameters).menuItemName.Value as string;
        var operationItemName = ((dynamic)parameters).operationItemName.Value as string;
        var _projectExplorerViewModel = _satelliteServiceLocator.ResolveService<ProjectExplorerViewModel>();
        var result = InspectionResultUtilities
            .ToInspectionResult<GenericResultDescription>(
                () => RunAsyncOnDispatcher<GenericResultDescription>(
                    () =>
                    {
                        var genericResultDescription = new GenericResultDescription();

                        var menuItem = _projectExplorerViewModel.Root.Children
                            .FirstOrDefault(x => x.DisplayName == menuItemName);
                        // The node's context menu must be opened first so that MenuItems holds
                        // that node's operations.
                        _projectExplorerViewModel.ContextMenuOpening(new List<object> { menuItem });
                        var action = _projectExplorerViewModel.MenuItems.OfType<ContextMenuItemViewModel>()
                            .FirstOrDefault(x => x.Header == operationItemName);
                        // When no operation matches, action is null and the resulting exception is
                        // caught here as well. Every failure therefore comes back as ErrorMessage
                        // and ErrorDetails, and empty fields mean the command ran without
                        // throwing.
                        try
                        {
                            action.Command.Execute(action.CommandParameter);
                        }
                        catch (Exception e)
                        {
                            genericResultDescription.ErrorMessage = e.Message;
                            genericResultDescription.ErrorDetails = e.StackTrace;
                        }

                        return genericResultDescription;
                    }));
        return result;
    }

    public void Initialize(IAutomationSatelliteServiceLocator satelliteServiceLocator)
    {
        _satelliteServiceLocator = satelliteServiceLocator;
        _projectService = satelliteServiceLocator.ResolveService<IProjectService>();
        _busyService = satelliteServiceLocator.ResolveService<IBusyService>();
        _currentProfile = satelliteServiceLocator.ResolveService<IProfile>();
        _dispatcher = satelliteServiceLocator.ResolveService<IDispatcherService>();
        _openCloseCommandService = satelliteServiceLocator.ResolveService<IOpenCloseCommandsService>();
        _executionManager = satelliteServiceLocator.ResolveService<IExecutionManagerService>();
        _currentProfileKey = satelliteServiceLocator.ResolveService<IProfile>().ProfileKey;
        _studioApplication = _satelliteServiceLocator.ResolveService<IStudioApplication>();
        _studioApplication.LoadingCompleted += (sender, obj) => { _studioStarted = true; };
        // This step must follow the resolution of _executionManager, since it patches a field on
        // that instance.
        ReplaceMessageBoxService();
    }

    public void RegisterRoutes(IRouteRegistration routeRegistration)
    {
        // Inspect and close are GET routes, while open is POST because the project path travels in
        // the raw request body.
        routeRegistration.AddGetRoute<StudioStateDescription>("/shell/inspect/studio", InspectStudioState, true);
        routeRegistration.AddGetRoute<StudioStateDescription>("/shell/project/close", CloseProject, true);
        routeRegistration.AddPostRoute<StudioStateDescription>("/shell/project/open", OpenProject, true);
        routeRegistration.AddGetRoute<ProjectRunDescription>("/shell/project/runPip", RunProjectInPip, true);
        routeRegistration.AddGetRoute<ProjectRunDescription>("/shell/project/run", RunProject, true);
        // The Project Explorer routes are withheld from the Business profile.
        if (_currentProfileKey != "Business")
        {
            routeRegistration.AddGetRoute<ProjectExplorerMenuItemDescription[]>("/shell/studio-pro/inspect/project-model",
                GetProjectExplorerItemsDescription, true);
            routeRegistration.AddGetRoute<GenericResultDescription>(
                "/shell/studio-pro/inspect/invoke-command/{menuItemName}/{operationItemName}",
                InvokeProjectMenuCommandByName, true);
        }
    }

    public void Dispose()
    {
    }

    /// <summary>
    /// Starts the close on the dispatcher, waits for the returned task, then inspects the state
    /// that results. Duration covers only the close, not the later inspection.
    /// </summary>
    private InspectionResult<StudioStateDescription> CloseProject(object parameters, bool simpleMode)
    {
        var closeProject = InspectionResultUtilities.ToInspectionResult(
            () =>
            {
                Task awaiter = null;
                RunOnDispatcher(() => awaiter = _openCloseCommandService.TryCloseCurrentProject(null));
                // Waiting for the close task makes the state inspected below reflect its outcome.
                awaiter.Wait();
            });
        var inspectResult = InspectStudioState(null, simpleMode);
        return new InspectionResult<StudioStateDescription>
        {
            Duration = closeProject.Duration,
            Result = inspectResult.Result
        };
    }

    /// <summary>
    /// Opens whatever path the raw request body holds, then returns a duration and state in the
    /// same way as CloseProject.
    /// </summary>
    private InspectionResult<StudioStateDescription> OpenProject(object parameters, string rawRequestBody,
        bool simpleMode)
    {
        var openProject = InspectionResultUtilities.ToInspectionResult(
            () =>
            {
                Task awaiter = null;
                RunOnDispatcher(() => awaiter = _openCloseCommandService.OpenPath(rawRequestBody));
                awaiter.Wait();
            });
        var inspectResult = InspectStudioState(null, simpleMode);
        return new InspectionResult<StudioStateDescription>
        {
            Duration = openProject.Duration,
            Result = inspectResult.Result
        };
    }

    /// <summary>
    /// IsBusy is true while the busy service reports work or until LoadingCompleted has fired;
    /// CurrentProject is null when no project is open.
    /// </summary>
    private InspectionResult<StudioStateDescription> InspectStudioState(object parameters, bool simpleMode)
    {
        return InspectionResultUtilities.ToInspectionResult(
            () => new StudioStateDescription
            {
                Profile = _currentProfile.ProfileKey,
                CurrentProject = _projectService.CurrentProject?.ToDescription(),
                IsBusy = _busyService.IsBusy || !_studioStarted
            });
    }

    public InspectionResult<ProjectRunDescription> RunProjectInPip(object parameters, bool simpleMode)
    {
        return InternalRunProject(true);
    }

    public InspectionResult<ProjectRunDescription> RunProject(object parameters, bool simpleMode)
    {
        return InternalRunProject(false);
    }

    /// <summary>
    /// Starts the current project and blocks until it reaches Faulted, Completed or None, returning
    /// any error text collected on the way; pipMode becomes RunInChildSession.
    /// </summary>
    private InspectionResult<ProjectRunDescription> InternalRunProject(bool pipMode)
    {
        var result = new ProjectRunDescription();
        // Errors raised during the run are copied into the returned result, and a later error
        // overwrites an earlier one.
        EventHandler<ErrorArgs> _errorHandler = (sender, e) =>
        {
            result.ErrorMessage = e.ErrorMessage;
            result.ErrorDetails = e.ErrorDetails;
        };
        // Two participants: the state-change handler and the waiting request thread; only the first
        // ending state meets the waiting thread.
        var executionBarrier = new Barrier(2);
        var terminalSignalled = 0;
        EventHandler<ExecutionStateChangedEventArgs> _stateChangedHandler = async (sender, e) =>
        {
            var newstate = e.State;
            switch (newstate)
            {
                case ExecutionState.Faulted:
                case ExecutionState.Completed:
                case ExecutionState.None:
                    // Worked case: with Faulted followed by None, Faulted flips the flag from 0 to
                    // 1 and signals, while None sees 1 and skips. No second SignalAndWait is left
                    // waiting for a partner.
                    if (Interlocked.Exchange(ref terminalSignalled, 1) == 0)
                    {
                        executionBarrier.SignalAndWait();
                    }
                    break;
            }
        };
        var inspectionResult = InspectionResultUtilities.ToInspectionResult(() =>
        {
            // Handlers are attached before the start command is sent so no early state change or
            // error is missed, and they are detached in finally even if starting throws.
            _executionManager.ErrorReceived += _errorHandler;
            _executionManager.ExecutionStateChanged += _stateChangedHandler;
            try
            {
                Task startExecutionTask = null;
                RunOnDispatcher(() => startExecutionTask = _executionManager.ProcessExecutionCommand(ExecutionCommand.Start,
                    _projectService.CurrentProject,
                    new ExecutionParameters { RunInChildSession = pipMode }));
                // If no task comes back, the thread goes straight to the barrier.
                startExecutionTask?.Wait();
                // Blocks here until the state handler reports a terminal state; the request does
                // not return before then.
                executionBarrier.SignalAndWait();
            }
            finally
            {
                _executionManager.ErrorReceived -= _errorHandler;
                _executionManager.ExecutionStateChanged -= _stateChangedHandler;
            }
            return result;
        });
        return inspectionResult;
    }

    private void RunOnDispatcher(Action actionToPerform)
    {
        _dispatcher.Invoke(actionToPerform);
    }

    /// <summary>
    /// Blocks the calling thread on the dispatcher task's Result and returns the value the function
    /// produced.
    /// </summary>
    private T RunAsyncOnDispatcher<T>(Func<T> actionToPerform)
    {
        return _dispatcher.InvokeAsync(actionToPerform).Result;
    }

    /// <summary>
    /// Uses reflection to place a NoOpConsoleMessageBoxService in the execution manager's
    /// non-public _messageBoxService field. When the runtime type has no such field, field is null
    /// and nothing changes.
    /// </summary>
    private void ReplaceMessageBoxService()
    {
        var field = _executionManager.GetType().GetField("_messageBoxService",
            BindingFlags.NonPublic | BindingFlags.FlattenHierarchy | BindingFlags.Instance);
        field?.SetValue(_executionManager, new NoOpConsoleMessageBoxService());
    }
}
