/*
 * Prepares the local side of a Studio Web debugging session. A fresh start creates the temporary
 * project folder, gives the job converter the local and remote roots, downloads and extracts the
 * project build, rewrites the start options to local paths, restores NuGet packages and replaces
 * the job's install result with local assembly paths. Resuming a suspended job only rewrites the
 * paths and reuses the install result kept in _startOptions from an earlier fresh start on the
 * same instance. SetFeeds supplies the caller feeds that are merged into the package sources.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using NuGet.Configuration;
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Executor.Debugger.Client.Services;
using UiPath.NuGet;
using UiPath.RemoteDebugging.Agent.Common;
using UiPath.RemoteDebugging.Agent.Models;
using UiPath.RemoteDebugging.Agent.Services;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.RemoteDebugging.Agent.SignalR;

public class StudioWebProjectSetupService : ProjectSetupServiceBase, IProjectSetupService
{
    /// <summary>
    /// Kept between calls: SetupResume and GetPackageSources both read the options stored by the
    /// last setup.
    /// </summary>
    private ExecutionStartOptionsSlim _startOptions;
    private IEnumerable<string> _feeds;

    private readonly IJobConverter _jobConverter;
    private readonly IFeedsProvider _feedsProvider;
    private readonly ILocalProjectStorageService _projectStorageService;
    private readonly IStudioWebDownloadService _downloadService;

    public StudioWebProjectSetupService(
            IStudioWebDownloadService downloadService,
            IJobConverter jobConverter,
            IFeedsProvider feedsProvider,
            ILocalProjectStorageService projectStorageService,
            IExecutorLogger executorLogger,
            IProjectRestoreSevice projectRestoreSevice) : base(projectRestoreSevice, executorLogger)
    {
        _downloadService = downloadService;
        _jobConverter = jobConverter;
        _feedsProvider = feedsProvider;
        _projectStorageService = projectStorageService;
    }

    public async Task SetupAsync(ExecutionStartOptionsSlim startOptions, IProjectDownloadService downloadService = null, CancellationToken cancellationToken = default)
    {
        if (startOptions.JobModel.ResumeSuspended)
        {
            SetupResume(startOptions);
        }
        else
        {
            await SetupFreshStartAsync(startOptions, cancellationToken);
        }
    }

    public async Task SetupFreshStartAsync(ExecutionStartOptionsSlim startOptions, CancellationToken cancellationToken = default)
    {
        await InitializeAsync(startOptions);
        await DownloadProjectAsync(cancellationToken);

        // Must follow InitializeAsync, which passes the remote RootProjectDirectory to the
        // converter before this call overwrites it with the local folder.
        _jobConverter.ConvertExecutionStartOptionsToLocal(startOptions);
        // Stored before the restore step, because GetPackageSources reads MasterJobId from this
        // field.
        _startOptions = startOptions;

        var installResult = await RestoreNugetPackagesAsync(cancellationToken);
        // Reads the job's original install-result assembly list before it is replaced below.
        var compilationAssemblies = _jobConverter.GetCompilationAssemblies(startOptions);

        // compilation assemblies must be first in the paths list so that compilation with most up-to-date libraries can start timely
        // however we still need all the existing libraries from InstallResult.Assemblies so that we can provide a consistent index of package libraries
        var installedAssemblies = installResult.Assemblies ?? Array.Empty<string>();
        // Distinct keeps first occurrences, so compilation paths A, B and installed paths B, C
        // give A, B, C.
        startOptions.JobModel.InstallResult = new InstallPackagesResult(
            compilationAssemblies.Select(t => t.LocalPath).Concat(installedAssemblies).Distinct().ToList(),
            installResult.Packages,
            installResult.RootDestinationFolder,
            installResult.Success);
    }

    private void SetupResume(ExecutionStartOptionsSlim startOptions)
    {
        // Requires an earlier fresh start on this instance, because the install result is taken
        // from the stored _startOptions.
        _jobConverter.ConvertExecutionStartOptionsToLocal(startOptions);
        startOptions.JobModel.InstallResult = _startOptions.JobModel.InstallResult; //Converting already done
        _startOptions = startOptions;
    }

    public void Cleanup()
    {
        _projectStorageService.Cleanup();
    }

    public void SetFeeds(IEnumerable<string> feeds)
    {
        // A null list becomes an empty sequence so the feeds provider can filter it.
        _feeds = feeds ?? Enumerable.Empty<string>();
    }

    protected override Task<IEnumerable<PackageSource>> GetPackageSources()
    {
        // Merges the caller feeds with the sources returned for the stored job's master id;
        // SetFeeds and a stored _startOptions are needed first.
        return _feedsProvider.GetFeedsAsync(_startOptions.MasterJobId, _feeds);
    }

    private async Task InitializeAsync(ExecutionStartOptionsSlim startOptions)
    {
        await LogSetupStepAsync(LocalizationResources.strings.Agent_Initializing);
        _projectStorageService.Setup();
        _downloadService.SetProjectDetails(startOptions.ProjectStorage);
        // The remote root is read here, before ConvertExecutionStartOptionsToLocal replaces it.
        _jobConverter.Setup(_projectStorageService.LocalProjectFolder, startOptions.JobModel.RootProjectDirectory);
    }

    private async Task DownloadProjectAsync(CancellationToken cancellationToken)
    {
        Trace.TraceInformation("Downloading project to " + _projectStorageService.LocalProjectFolder);
        await LogSetupStepAsync(LocalizationResources.strings.Agent_DownloadingProject);

        // The downloaded stream is disposed when this method ends, after extraction has finished.
        using var projectZipStream = await _downloadService.GetProjectBuildAsync(cancellationToken);
        await _projectStorageService.ExtractProjectAsync(projectZipStream, cancellationToken);

        cancellationToken.ThrowIfCancellationRequested();
        await LogSetupStepAsync(LocalizationResources.strings.Agent_ProjectDownloaded);
    }
}
