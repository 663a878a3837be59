/*
 * Creates workflow analyzers as proxies to an external process and ties their lifetime to the
 * database server process. Each creation shuts down any earlier proxy, points the proxy factory at
 * the database server's analyzer endpoint and keeps the new analyzer in a field. That field is
 * shared with the termination handler and DisposeAsync, which both shut the analyzer down.
 */
using System;
using System.Threading.Tasks;
using UiPath.Analyzer.Shared;
using UiPath.Analyzer.Shared.Service;
using UiPath.Shared;
using UiPath.Studio.DataBaseServer.Shared.Interfaces;

namespace UiPath.Studio.Project.Analyzer.Services;

internal sealed class ExternalProcessAnalyzerFactory : IAnalyzerFactory
{
    private readonly IAnalyzerProxyFactory _proxyFactory;
    private readonly IDataBaseAdapter _dataBaseAdapter;
    /// <summary>
    /// Holds the most recently created analyzer; it stays null until CreateWorkflowAnalyzer has
    /// completed once.
    /// </summary>
    private IWorkflowAnalyzer _workflowAnalyzer;

    public ExternalProcessAnalyzerFactory(IAnalyzerProxyFactory proxyFactory, IDataBaseAdapter dataBaseAdapter)
    {
        _proxyFactory = proxyFactory;
        _dataBaseAdapter = dataBaseAdapter;
        // Once subscribed, an exit of the database server shuts down the current analyzer; only
        // DisposeAsync removes this handler.
        _dataBaseAdapter.OnProcessTerminated += OnDataBaseServerTerminated;
    }

    public async Task<IWorkflowAnalyzer> CreateWorkflowAnalyzer()
    {
        // Runs before the endpoint is set and a new proxy is created, so a previous proxy is shut
        // down first.
        _proxyFactory.ShutDownProxy();

        var connectionToken = Guid.NewGuid().ToString();
        _proxyFactory.SetDataBaseServerEndpoint(_dataBaseAdapter.GetAnalyzerEndpoint());
        System.Diagnostics.Trace.TraceInformation("Creating analyzer proxy");
        _workflowAnalyzer = await _proxyFactory.CreateProxy(connectionToken, null, true);
        System.Diagnostics.Trace.TraceInformation("Analyzer proxy created");

        return _workflowAnalyzer;
    }

    private void OnDataBaseServerTerminated(object sender, EventArgs e)
    {
        try
        {
            // Exceptions are traced instead of thrown because this runs inside an event raised by
            // the adapter.
            _workflowAnalyzer?.Shutdown();
        }
        catch (Exception ex)
        {
            ex.Trace(nameof(OnDataBaseServerTerminated));
        }
    }

    public void Dispose()
    {
        _dataBaseAdapter?.Dispose();
        _proxyFactory?.Dispose();
    }

    public async ValueTask DisposeAsync()
    {
        // Unsubscribing before the adapter is disposed keeps the termination handler from running
        // during disposal.
        _dataBaseAdapter.OnProcessTerminated -= OnDataBaseServerTerminated;
        _dataBaseAdapter?.Dispose();
        try
        {
            // Coalescing to a completed task makes the await a no-op when no analyzer exists; a
            // failed shutdown is only traced, so the proxy factory is still disposed.
            await (_workflowAnalyzer?.Shutdown() ?? Task.CompletedTask);
        }
        catch (Exception ex)
        {
            ex.Trace(nameof(ExternalProcessAnalyzerFactory));
        }
        _proxyFactory.Dispose();
    }
}
