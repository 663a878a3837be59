/*
 * Prepares a local copy of a remote debugging job before it runs. A fresh job goes through storage
 * setup, path conversion of the start options, project download and extraction, download of
 * non-NuGet compilation assemblies, NuGet restore from predefined and job feeds, and validation,
 * then stores an install result that includes the compilation assemblies. The start options of the
 * last full setup are kept in a field, so a resumed suspended job reuses their install result with
 * no download or restore. The download service comes from a factory at construction, but a caller
 * can swap in another one per setup.
 */
using System.Diagnostics;
using NuGet.Configuration;
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Executor.Debugger.Client.Services;
using UiPath.Executor.Debugger.Client.Utils;
using UiPath.NuGet;
using UiPath.RemoteDebugging.Agent.Common;
using UiPath.RemoteDebugging.Agent.LocalizationResources;
using UiPath.RemoteDebugging.Agent.Models;
using IFeedsProvider = UiPath.RemoteDebugging.Agent.Services.IFeedsProvider;
using ILocalProjectStorageService = UiPath.RemoteDebugging.Agent.Services.ILocalProjectStorageService;

namespace UiPath.RemoteDebugging.Agent.Services;

public class ProjectSetupService : ProjectSetupServiceBase, IProjectSetupService
{
    /// <summary>
    /// SetupResume reads the install result from this field, so a full setup must have run before
    /// any resume.
    /// </summary>
    private ExecutionStartOptionsSlim? _startOptions;

    private readonly IJobConverter _jobConverter;
    private readonly IJobValidator _jobValidator;
    private readonly IFeedsProvider _feedsProvider;
    private readonly ILocalProjectStorageService _localProjectStorageService;

    /// <summary>
    /// Not readonly: DownloadProjectAsync replaces it with a caller-supplied service, and that
    /// replacement stays in place for later setups and for GetPackageSources.
    /// </summary>
    private IProjectDownloadService _downloadService;

    public ProjectSetupService(IJobConverter jobConverter,
        IJobValidator jobValidator,
        Func<IProjectDownloadService> downloadServiceFactory,
        IProjectRestoreSevice projectRestoreSevice,
        IFeedsProvider feedsProvider,
        ILocalProjectStorageService localProjectStorageService,
        IExecutorLogger executorLogger)
        : base(projectRestoreSevice, executorLogger)
    {
        _jobConverter = jobConverter;
        _jobValidator = jobValidator;
        _feedsProvider = feedsProvider;
        _localProjectStorageService = localProjectStorageService;

        // The factory runs only once, here, and gives the default used by setups that pass no
        // download service.
        _downloadService = downloadServiceFactory();
    }

    private string LocalProjectFolder => _localProjectStorageService.LocalProjectFolder;

    public async Task SetupAsync(ExecutionStartOptionsSlim startOptions,
        IProjectDownloadService? downloadService = null,
        CancellationToken cancellationToken = default)
    {
        // A resume skips download, restore and validation, and logs no setup steps.
        if (startOptions.JobModel.ResumeSuspended)
        {
            SetupResume(startOptions);
            return;
        }

        await LogSetupStepAsync(strings.Agent_Initializing);

        _localProjectStorageService.Setup();

        _jobConverter.Setup(LocalProjectFolder, startOptions.JobModel.RootProjectDirectory);
        
        // Converts the options in place; the same object is then stored in _startOptions, which
        // DownloadProjectAsync and GetPackageSources read.
        _jobConverter.ConvertExecutionStartOptionsToLocal(startOptions);
        _startOptions = startOptions;

        // Configure runs inside this call, and GetPackageSources asks the configured download
        // service for peer feeds, so this step must come before the restore.
        await DownloadProjectAsync(downloadService, cancellationToken);

        var compilationAssemblies = _jobConverter.GetCompilationAssemblies(_startOptions);
        await DownloadNonNugetAssembliesAsync(compilationAssemblies, cancellationToken);

        var restoreResult = await RestoreNugetPackagesAsync(cancellationToken);

        // Validation compares the restore result against the package list the job arrived with,
        // before that result is overwritten below.
        await _jobValidator.ValidateRestoreAsync(restoreResult, _startOptions.JobModel.InstallResult.Packages);

        // Cancellation is checked before the overwrite, so a cancelled setup keeps the job's
        // original install result.
        cancellationToken.ThrowIfCancellationRequested();
        // Passes the local path of every compilation assembly, including entries with an empty
        // remote path that were skipped during download.
        _startOptions.JobModel.InstallResult =
            restoreResult.IncludingAssemblies(compilationAssemblies.Select(a => a.LocalPath));
    }

    private void SetupResume(ExecutionStartOptionsSlim startOptions)
    {
        _jobConverter.ConvertExecutionStartOptionsToLocal(startOptions);

        // The new options take the install result of the previous full setup, because a resume
        // performs no restore.
        startOptions.JobModel.InstallResult = _startOptions.JobModel.InstallResult;
        _startOptions = startOptions;
    }

    public void Cleanup()
    {
        _localProjectStorageService.Cleanup();
    }

    private async Task DownloadNonNugetAssembliesAsync(IEnumerable<CompilationAssembly> compilationAssemblies,
        CancellationToken cancellationToken)
    {
        // Returns before any step is logged, so no assembly download messages appear when the list
        // is empty.
        if (!compilationAssemblies.Any())
        {
            return;
        }

        await LogSetupStepAsync(strings.Agent_DownloadingAssemblies);

        // Entries without a remote path are skipped here, but they still join the install result
        // in SetupAsync.
        foreach (var assembly in compilationAssemblies.Where(a => !string.IsNullOrEmpty(a.RemotePath)))
        {
            Trace.TraceInformation($"Downloading assembly: {CrossPlatformPath.GetFileName(assembly.LocalPath)}");
            // The target folder may not exist yet, and File.Create does not create it.
            Directory.CreateDirectory(CrossPlatformPath.GetDirectoryName(assembly.LocalPath));

            await DownloadAssemblyAsync(assembly, cancellationToken);
        }

        await LogSetupStepAsync(strings.Agent_AssembliesDownloaded);
    }

    private async Task DownloadAssemblyAsync(CompilationAssembly assembly,
        CancellationToken cancellationToken)
    {
        // Checked once per assembly, so a cancellation stops the loop between files; the copy
        // below also watches the token.
        cancellationToken.ThrowIfCancellationRequested();

        // Both streams are disposed when the method returns, which closes the local file after the
        // copy.
        using var networkAssemblyStream = await _downloadService!.GetFile(assembly.RemotePath);

        // Create truncates an existing file, so nothing from an earlier download remains past
        // the new content.
        using var localAssemblyStream = File.Create(assembly.LocalPath);

        await networkAssemblyStream.CopyToAsync(localAssemblyStream, cancellationToken);
    }

    private async Task DownloadProjectAsync(IProjectDownloadService? downloadService,
        CancellationToken cancellationToken)
    {
        Trace.TraceInformation($"Downloading project to {LocalProjectFolder}");

        // A supplied service replaces the current one and is kept for later calls.
        if (downloadService is not null)
        {
            _downloadService = downloadService;
        }

        // Configure receives the already converted start options, so this call must follow
        // ConvertExecutionStartOptionsToLocal.
        await _downloadService.Configure(_startOptions!);

        await LogSetupStepAsync(strings.Agent_DownloadingProject);

        using var networkProjectStream = await _downloadService!.GetProject();

        await _localProjectStorageService.ExtractProjectAsync(networkProjectStream, cancellationToken);

        await LogSetupStepAsync(strings.Agent_ProjectDownloaded);
    }

    /// <summary>
    /// Called from the base class's RestoreNugetPackagesAsync. Peer feeds from the download service
    /// are passed to the feeds provider together with the master job id.
    /// </summary>
    protected override async Task<IEnumerable<PackageSource>> GetPackageSources()
    {
        var peerFeeds = await _downloadService.GetPeerNugetFeeds();
        var feedsFromJobInfo = await _feedsProvider.GetFeedsAsync(_startOptions!.MasterJobId, peerFeeds);

        // Union lists predefined feeds first and drops any later entry that PackageSource equality
        // treats as equal to an earlier one.
        return _feedsProvider.GetPredefinedFeeds().Union(feedsFromJobInfo);
    }
}
