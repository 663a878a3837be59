/*
 * Serves IPC calls for Legacy Studio. Local requests go to the current operations object, and
 * requests aimed at Standard Studio go through the inherited proxy. Operations start as a
 * not-ready placeholder that logs and returns null. NotifyReady swaps in the factory-built
 * implementation, so Close and OpenProjectInLegacyStudio do real work only after that call.
 * SetStandardStudioProcessId records the peer process so ShowStandardStudioStartPage can let that
 * process take the foreground.
 */
using System.Diagnostics;
using UiPath.Studio.Contracts.Desktop.LegacyStudio;
using UiPath.Studio.Contracts.WinApi;
using UiPath.Studio.Project.Client.Ipc.Services;
using UiPath.Shared;
using UiPath.Studio.Shell.LegacyStudio.Ipc;

namespace UiPath.Studio.Shell.Ipc;

internal sealed class LegacyStudioEndpoint : TwoWayProjectEndpointBase<IStandardStudioEndpoint>, ILegacyStudioEndpoint
{
    private readonly Func<ILegacyStudioOperations> _legacyOperationsFactory;
    private readonly INativeWindowMethods _nativeWindowMethods;

    /// <summary>
    /// Replaced at most once, on the first NotifyReady; later calls keep the same instance.
    /// </summary>
    private ILegacyStudioOperations _operations;
    private int? _standardStudioProcessId = null;

    public LegacyStudioEndpoint(Func<ILegacyStudioOperations> legacyOperationsFactory, INativeWindowMethods nativeWindowMethods)
    {
        _legacyOperationsFactory = legacyOperationsFactory;
        _nativeWindowMethods = nativeWindowMethods;
        _operations = new LegacyStudioOperationsNotReady();
    }

    public async Task<bool?> Close(bool force)
    {
        return await _operations.Close(force);
    }

    public async Task<bool> NotifyReady()
    {
        // The type check limits the factory to one call, even when NotifyReady arrives again.
        if (_operations is LegacyStudioOperationsNotReady)
        {
            _operations = _legacyOperationsFactory();
        }

        return await RemoteExecute(s => s.NotifyReady());
    }

    public async Task<bool?> OpenProjectInLegacyStudio(string projectPath)
    {
        return await _operations.OpenProjectInLegacyStudio(projectPath);
    }

    public async Task<bool?> OpenProjectInStandardStudio(string projectPath)
    {
        return await RemoteExecute(s => s.OpenProjectInStandardStudio(projectPath));
    }

    public async Task<bool?> ShowStandardStudioStartPage()
    {
        // Grants the recorded process foreground permission before asking it to show its start
        // page, so its window can come to the front. This is skipped while no id has been set.
        AllowParentStudioToAquireFocus();
        return await RemoteExecute(s => s.ShowStandardStudioStartPage());
    }

    private async Task<T> RemoteExecute<T>(Func<IStandardStudioEndpoint, Task<T>> action)
    {
        // Reads the inherited proxy once into a local, so the null check and the call use the same
        // reference.
        var proxy = _proxy;

        if (proxy == null)
        {
            Trace.TraceError("Communication with Standard Studio is not established.");
            // With no proxy, the caller gets default(T): false for bool and null for bool?.
            return default(T);
        }

        try
        {
            return await action(proxy);
        }
        catch (Exception e)
        {
            // Any exception from the remote call is traced and swallowed, and the method falls
            // through to the same default result as a missing proxy.
            e.Trace();
        }

        return default(T);
    }

    private void AllowParentStudioToAquireFocus()
    {
        if (_standardStudioProcessId is { } id)
        {
            _nativeWindowMethods.AllowSetForegroundWindow(id);
        }
    }

    public Task<bool> SetStandardStudioProcessId(int id)
    {
        _standardStudioProcessId = id;
        return Task.FromResult(true);
    }
}
