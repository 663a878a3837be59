/*
 * Connects to the database server under a fresh connection token and the client name "Studio",
 * then initializes it with a project's assemblies, folder and the caller's current UI culture.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.DataBaseServer.Shared.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;
using UiPath.Studio.DataBaseServer.Shared.Services;

namespace UiPath.Studio.Project.Database.Services;

internal sealed class ExternalProcessDatabaseInitService(IDataBaseAdapter databaseAdapter) : IDatabaseInitService
{
    private readonly IDataBaseAdapter _databaseAdapter = databaseAdapter;

    public async Task Start()
    {
        var connectionToken = Guid.NewGuid().ToString();
        await _databaseAdapter.ConnectToServer(connectionToken, "Studio", true, null);
    }

    public async Task SetProjectData(DbProjectDataArgs args)
    {
        // Throws only when the constructor was given a null adapter.
        if (_databaseAdapter == null)
        {
            throw new InvalidOperationException("The database adapter is not available");
        }

        await _databaseAdapter.Init(new DataBaseServerInitArgs
        {
            Assemblies = args.Assemblies,
            ProjectFolder = args.ProjectFolder,
            UiCultureName = CultureInfo.CurrentUICulture.Name
        }, new DataBaseServiceCallArgs());
    }

    public void Dispose()
    {
        _databaseAdapter?.Dispose();
    }

    public async ValueTask DisposeAsync()
    {
        try
        {
            // Close is awaited before Dispose; if Close throws, Dispose is skipped and the
            // exception is only traced.
            await (_databaseAdapter?.Close() ?? Task.CompletedTask);
            _databaseAdapter?.Dispose();
        }
        catch (Exception ex)
        {
            ex.Trace(nameof(ExternalProcessDatabaseInitService));
        }
    }
}
