/*
 * Turns RFC calls on a SAP system into typed .NET calls, while the BAPI, table, struct and
 * metadata members throw NotSupportedException. All RFC calls share one injected connection. Each
 * call first goes through GetConnection, which finds the configured server whose Alias equals
 * ActiveServer and connects to its connection string. The call then creates the named function,
 * invokes it and disposes what it created. UseServer is what normally sets ActiveServer, so it
 * must come before any call unless the configuration already holds a server with an empty Alias.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using SapCo2.Abstract;
using SapCo2.Abstraction;
using SapCo2.Core.Abstract;
using SapCo2.Core.Extensions;
using SapCo2.Core.Models;
using SapCo2.Models;

namespace UiPath.TestManagementHub.Heatmap.SAP;

public class RfcClient : IRfcClient
{
    /// <summary>
    /// The one connection object every call reuses; GetConnection connects it again on each call.
    /// </summary>
    private readonly IRfcConnection _rfcConnection;
    /// <summary>
    /// UseServer replaces this whole object, so the servers from the injected options are not
    /// looked up again after that.
    /// </summary>
    private RfcConfiguration _rfcConfiguration;

    public RfcClient(IOptions<RfcConfiguration> configurationOptions, IRfcConnection rfcConnection, IRfcNetWeaverLibrary rfcNetWeaverLibrary)
    {
        _rfcConfiguration = configurationOptions.Value;
        // Starts empty, so until UseServer runs, GetConnection needs a configured server whose
        // Alias is the empty string.
        ActiveServer = string.Empty;
        _rfcConnection = rfcConnection;

        // Runs once, in the constructor, before any connection or function call can be made.
        rfcNetWeaverLibrary.EnsureLibraryPresent();
    }

    public string ActiveServer { get; private set; }

    /// <summary>
    /// Takes a full connection string, not a bare alias. Its parsed Name becomes both the server
    /// Alias and ActiveServer, and the whole string is kept as ConnectionString for GetConnection.
    /// Example: a string whose Name part is DEV gives Alias DEV and ActiveServer DEV.
    /// </summary>
    public void UseServer(string sapServerAlias)
    {
        var server = new RfcServer();
        server.ConnectionOptions.Parse(sapServerAlias);
        server.ConnectionString = sapServerAlias;
        server.Alias = server.ConnectionOptions.Name;

        // Drops any earlier server list, so only the server from the latest UseServer call can be
        // reached.
        _rfcConfiguration = new RfcConfiguration()
        {
            DefaultServer = server.ConnectionOptions.Name,
            RfcServers = new List<RfcServer>() { server }
        };

        ActiveServer = server.ConnectionOptions.Name;
    }

    public IRfcTransaction CreateTransaction()
    {
        // Unlike the ExecuteRfc methods, no using declaration disposes the connection here.
        var connection = GetConnection();
        return connection.CreateTransaction();
    }
    public void ExecuteRfc(string name)
    {
        // Every ExecuteRfc variant follows the same steps: connect, create the function by name,
        // invoke, then dispose the function and the shared connection object at the end of scope.
        // The next call connects again.
        using var connection = GetConnection();
        using var function = connection.CreateFunction(name);
        function.Invoke();
    }

    public void ExecuteRfc<TInput>(string name, TInput inputParameter)
        where TInput : class, IRfcInput
    {
        using var connection = GetConnection();
        using var function = connection.CreateFunction(name);
        function.Invoke(inputParameter);
    }

    public TOutput ExecuteRfc<TOutput>(string name)
        where TOutput : class, IRfcOutput
    {
        using var connection = GetConnection();
        using var function = connection.CreateFunction(name);
        return function.Invoke<TOutput>();
    }

    public TOutput ExecuteRfc<TInput, TOutput>(string name, TInput input)
        where TInput : class, IRfcInput
        where TOutput : class, IRfcOutput
    {
        using var connection = GetConnection();
        using var function = connection.CreateFunction(name);
        return function.Invoke<TOutput>(input);
    }

    public async Task<bool> ExecuteRfcAsync(string name)
    {
        // The using declarations end only when the async method finishes, so the connection and
        // function stay alive across the await.
        using var rfcConnection = GetConnection();
        using var rfcFunction = rfcConnection.CreateFunction(name);

        return await rfcFunction.InvokeAsync();
    }

    public async Task<bool> ExecuteRfcAsync<TInput>(string name, TInput inputParameter)
        where TInput : class, IRfcInput
    {
        using var rfcConnection = GetConnection();
        using var rfcFunction = rfcConnection.CreateFunction(name);

        return await rfcFunction.InvokeAsync(inputParameter);
    }

    public async Task<TOutput> ExecuteRfcAsync<TOutput>(string name)
        where TOutput : class, IRfcOutput
    {
        using var rfcConnection = GetConnection();
        using var rfcFunction = rfcConnection.CreateFunction(name);

        return await rfcFunction.InvokeAsync<TOutput>();
    }

    public async Task<TOutput> ExecuteRfcAsync<TInput, TOutput>(string name, TInput input)
        where TInput : class, IRfcInput
        where TOutput : class, IRfcOutput
    {
        using var rfcConnection = GetConnection();
        using var rfcFunction = rfcConnection.CreateFunction(name);

        return await rfcFunction.InvokeAsync<TOutput>(input);
    }

    public void Dispose()
    {
        // Calls the virtual Dispose(bool), which has no cleanup in this class, so the injected
        // connection is not disposed here.
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    public TOutput ExecuteBapi<TOutput>(string name)
        where TOutput : class, IBapiOutput
    {
        throw new NotSupportedException();
    }

    public TOutput ExecuteBapi<TInput, TOutput>(string name, TInput input)
        where TInput : class, IBapiInput
        where TOutput : class, IBapiOutput
    {
        throw new NotSupportedException();
    }

    public Task<TOutput> ExecuteBapiAsync<TOutput>(string name)
        where TOutput : class, IBapiOutput
    {
        throw new NotSupportedException();
    }

    public Task<TOutput> ExecuteBapiAsync<TInput, TOutput>(string name, TInput input)
        where TInput : class, IBapiInput
        where TOutput : class, IBapiOutput
    {
        throw new NotSupportedException();
    }

    public List<TOutput> GetTableData<TOutput>(List<string> options, bool includeUnsafeFields = false, int rowCount = 0, int skip = 0,
        string delimiter = "|",
        string noData = "")
        where TOutput : class, ISapTable
    {
        throw new NotSupportedException();
    }

    public Task<List<TOutput>> GetTableDataAsync<TOutput>(List<string> options = null, bool includeUnsafeFields = false, int rowCount = 0, int skip = 0, string delimiter = "|",
        string noData = "") where TOutput : class, ISapTable
    {
        throw new NotSupportedException();
    }

    public TOutput GetStruct<TOutput>(List<string> options, bool includeUnsafeFields = false, string delimiter = "|", string noData = "")
        where TOutput : class, ISapTable
    {
        throw new NotSupportedException();
    }

    public Task<TOutput> GetStructAsync<TOutput>(List<string> options, bool includeUnsafeFields = false, string delimiter = "|", string noData = "")
        where TOutput : class, ISapTable
    {
        throw new NotSupportedException();
    }

    public List<ParameterMetaData> ReadFunctionMetaData(string name)
    {
        throw new NotSupportedException();
    }

    protected virtual void Dispose(bool disposing)
    {
    }

    private IRfcConnection GetConnection()
    {
        // Single throws InvalidOperationException if no configured server, or more than one, has
        // Alias equal to ActiveServer.
        var server = _rfcConfiguration.RfcServers.Single(s => s.Alias == ActiveServer);
        // Passes the stored full connection string, not the alias.
        _rfcConnection.Connect(server.ConnectionString);
        return _rfcConnection;
    }
}
