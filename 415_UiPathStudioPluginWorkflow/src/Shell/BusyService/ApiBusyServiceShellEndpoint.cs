/*
 * Carries out busy-indicator requests from the project process on the shell's dispatcher. Begin
 * opens a scope and stores it under the caller's scope id. SetStatus updates the shown status, and
 * DisposeBusyScope removes and disposes the stored scope. Every call traces an exception and
 * returns false instead of throwing.
 */
using System.Collections.Concurrent;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.BusyService;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Project.Client.Ipc.Services;

namespace UiPath.Studio.Plugin.Workflow.Shell.BusyService;

public sealed class ApiBusyServiceShellEndpoint : TwoWayShellEndpointBase<IApiBusyServiceShellEndpoint, IApiBusyServiceProjectEndpoint>, IApiBusyServiceShellEndpoint
{
    private readonly IBusyService _busyService;
    private readonly IDispatcherService _dispatcherService;
    /// <summary>
    /// Concurrent because entries are added on the dispatcher but removed on the calling thread. A
    /// repeated scope id replaces the stored scope.
    /// </summary>
    private readonly ConcurrentDictionary<string, IBusyScope> _busyScopeMap = new();

    public ApiBusyServiceShellEndpoint(IProjectProcessController projectProcessController, IBusyService busyService, IDispatcherService dispatcherService) : base(projectProcessController)
    {
        _busyService = busyService;
        _dispatcherService = dispatcherService;
    }

    public async Task<bool> Begin(string status, string scopeId)
    {
        try
        {
            // The scope is created and stored in one dispatcher call, so an entry exists only when
            // the busy service's Begin returned.
            await _dispatcherService.InvokeAsync(() => _busyScopeMap[scopeId] = _busyService.Begin(status, null));
            return true;
        }
        catch (Exception e)
        {
            e.Trace(null);
            return false;
        }
    }
    public async Task<bool> SetStatus(string status)
    {
        try
        {
            await _dispatcherService.InvokeAsync(() => _busyService.SetStatus(status, false));
            return true;
        }
        catch (Exception e)
        {
            e.Trace(null);
            return false;
        }
    }
    public async Task<bool> DisposeBusyScope(string scopeId)
    {
        try
        {
            // Removal happens before dispatching, so an unknown or already removed id returns
            // false without going to the dispatcher.
            if(_busyScopeMap.TryRemove(scopeId, out IBusyScope busyScope))
            {
                await _dispatcherService.InvokeAsync(() => busyScope.Dispose());
                return true;
            }
            return false;
        }
        catch (Exception e)
        {
            e.Trace(null);
            return false;
        }
    }
}
