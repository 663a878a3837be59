/*
 * Restores a project's package dependencies into a restore folder as a command-line operation. Run
 * creates the folder, gets package sources from FeedUtil through the feeds client and Orchestrator
 * connection data, and passes them to the project packager's RestoreProject. It then turns the
 * outcome into an exit code. GetTelemetryData builds the telemetry record for the same operation
 * from the same options.
 */
using UiPath.CommandLine.Core.Telemetry.Data.Operation;
using UiPath.CommandLine.Core.TraceSources;
using UiPath.Studio.ProjectPackager.Packager.Services;
using TelemetryClient.Util;
using UiPath.CommandLine.Core.Arguments;
using UiPath.CommandLine.Core.Arguments.Package;
using UiPath.CommandLine.Core.Clients;
using UiPath.CommandLine.Core.Exceptions;
using UiPath.CommandLine.Core.Properties;
using UiPath.CommandLine.Core.Telemetry;
using UiPath.CommandLine.Core.Telemetry.Data;
using UiPath.CommandLine.Core.Utils;
using UiPath.CommandLine.Core.Utils.Contracts;
using UiPath.Orchestrator.Web.ClientV3;
using UiPath.Studio.Workflow.Shared.Utilities;

namespace UiPath.CommandLine.Core.Services.Impl;

public class RestoreService : ServiceBase<RestoreOptions>, IRestoreService
{
    private readonly IProjectPackagerService _projectPackagerService;
    private readonly IPathUtilService _pathUtilService;
    private readonly IPackageFeedsClient _packageFeedsClient;
    private readonly IOrchestratorConnectionData _orchestratorConnectionData;
    private readonly BusinessTraceSource _businessTraceSource;

    public RestoreService(
        IPackageFeedsClient packageFeedsClient,
        IOrchestratorConnectionData orchestratorConnectionData,
        IProjectPackagerService projectPackagerService,
        IPathUtilService pathUtilService,
        BusinessTraceSource businessTraceSource)
    {
        _packageFeedsClient = packageFeedsClient;
        _orchestratorConnectionData = orchestratorConnectionData;
        _projectPackagerService = projectPackagerService;
        _pathUtilService = pathUtilService;
        _businessTraceSource = businessTraceSource;
    }

    protected override ITelemetryData GetTelemetryData(RestoreOptions options)
    {
        // The operation name is "Cli." plus the runtime class name, and the NuGet config path goes
        // through HashOut instead of being recorded directly.
        var data = new RestoreOperationData("Cli." + GetType().Name)
        {
            DestinationFolder = options.RestoreFolder,
            NugetConfigFilePath = options.NugetConfigFilePath.HashOut(),
            ProjectNamesHashes = options.GetProjectNames(),
            ProjectIds = options.GetProjectIds()
        };

        data.PopulateOperationData(options);
        data.PopulateOrchestratorData(options);

        return data;
    }

    /// <summary>
    /// Returns 0 only when RestoreProject reports success; any exception thrown inside the try
    /// block becomes exit code 1 with a traced error.
    /// </summary>
    protected override async Task<int> Run(RestoreOptions options)
    {
        _businessTraceSource.TraceInformation(UiPath_Extensions_CommandLine_Core.RestoreStarted, options.ProjectPath.WrapPii());

        // The folder is created before restoring so the packager has a destination to write into.
        _pathUtilService.EnsureDirectoryExists(options.RestoreFolder);

        // This call sits outside the try block, so a failure while resolving feeds propagates out
        // of Run instead of returning 1.
        var (authorizationHeader, packageSourceInfoList) = await FeedUtil.GetPackageSourceInfoList(
            _packageFeedsClient,
            _orchestratorConnectionData,
            options,
            options.DisableBuiltInNugetFeeds,
            _businessTraceSource);

        if (!string.IsNullOrEmpty(authorizationHeader))
        {
            _businessTraceSource.TraceInformation(authorizationHeader);
        }

        try
        {
            // CancellationToken.None means a started restore runs to completion without being
            // cancelled.
            var restoreProjectResult = await _projectPackagerService.RestoreProject(new RestoreCommandArgs(
                options.ProjectPath,
                options.RestoreFolder,
                options.NugetConfigFilePath,
                new PackageRestoreContext(packageSourceInfoList, true),
                null),
                CancellationToken.None);

            if (!restoreProjectResult)
            {
                // This exception is caught by the general handler below, so a false result ends as
                // exit code 1 with this formatted message traced.
                throw new CommandException(string.Format(UiPath_Extensions_CommandLine_Core.FailRestoreProject, options.ProjectPath), null, false);
            }

            _businessTraceSource.TraceInformation(
                UiPath_Extensions_CommandLine_Core.RestoredProject,
                options.ProjectPath.WrapPii(),
                options.RestoreFolder.WrapPii());

            return 0;
        }
        catch (UnauthorizedAccessException)
        {
            _businessTraceSource.TraceError(string.Format(UiPath_Extensions_CommandLine_Core.RestoreFolderUnauthorizedWriteAccess, options.RestoreFolder.WrapPii()));
            return 1;
        }
        catch (Exception e)
        {
            _businessTraceSource.TraceError(e.Message);
            return 1;
        }
    }
}
