/*
 * Prepares a packaging job's project: it downloads the project archive through the download
 * service, extracts it into a new local folder, and points the packager options at that folder.
 * SetOptions configures the download service and sets the feed list to empty. SetupAsync then
 * downloads and stores the start options, whose MasterJobId GetPackageSources later reads when
 * restoring packages. Cleanup removes the local project folder after the job.
 */
using System.Diagnostics.CodeAnalysis;
using NuGet.Configuration;
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Executor.Debugger.Client.Services;
using UiPath.RemoteAgent.Packager.Models;
using UiPath.RemoteAgent.Services;
using UiPath.RemoteDebugging.Agent.Services;
using IProjectRestoreService = UiPath.RemoteDebugging.Agent.Services.IProjectRestoreSevice;
using LocalizationResources = UiPath.RemoteDebugging.Agent.LocalizationResources;

namespace UiPath.RemoteAgent.Packager.Services;

[SuppressMessage("Reliability", "CA1001: Types that own disposable fields should be disposable",
    Justification = "token source was not constructed")]
public class PackagerWebProjectSetupService : ProjectSetupServiceBase, IPackagerWebProjectSetupService
{
    /// <summary>
    /// Null until SetupAsync completes, so GetPackageSources depends on setup having run.
    /// </summary>
    private IExecutionStartOptions _startOptions;
    /// <summary>
    /// Set to an empty collection by SetOptions and passed unchanged to the feeds provider.
    /// </summary>
    private IEnumerable<string> _feeds;
    private readonly IFeedsProvider _feedsProvider;
    private readonly ILocalProjectStorageService _projectStorageService;
    private readonly IStudioWebDownloadService _downloadService;

    public PackagerWebProjectSetupService(
        IStudioWebDownloadService downloadService,
        IFeedsProvider feedsProvider,
        ILocalProjectStorageService projectStorageService,
        IExecutorLogger executorLogger,
        IProjectRestoreService projectRestoreSevice)
        : base(projectRestoreSevice, executorLogger)
    {
        _downloadService = downloadService;
        _feedsProvider = feedsProvider;
        _projectStorageService = projectStorageService;
    }

    /// <summary>
    /// The start options are stored only after the download completes, so a failed or cancelled
    /// download leaves the earlier options in place.
    /// </summary>
    public async Task SetupAsync(IExecutionStartOptions startOptions, CancellationToken cancellationToken = default)
    {
        await DownloadProjectAsync(startOptions.ProjectStorage, cancellationToken);
        // The packing program packs the downloaded copy, not the peer's folder.
        if (startOptions is StartPackagerOptions packOptions)
        {
            packOptions.ProjectLocation = _projectStorageService.LocalProjectFolder;
        }

        _startOptions = startOptions;
    }

    /// <summary>The program's form of the setup call: the start options' project, without a download service.</summary>
    public Task SetupAsync(ExecutionStartOptionsSlim startOptions, IProjectDownloadService downloadService = null, CancellationToken cancellationToken = default) =>
        SetupAsync(startOptions, cancellationToken);

    // Delete projec temp folder after pack job
    public void Cleanup()
    {
        _projectStorageService.Cleanup();
    }

    /// <summary>
    /// Order matters: Setup creates the folder that is logged and extracted into, and
    /// SetProjectDetails comes before the archive is fetched. The archive stream is disposed when
    /// the method ends.
    /// </summary>
    private async Task DownloadProjectAsync(ProjectStorage projectStorage, CancellationToken cancellationToken)
    {
        // A new project folder for this job, as the program's other setup services make.
        _projectStorageService.Setup();
        await LogSetupStepAsync("Downloading project to " + _projectStorageService.LocalProjectFolder);

        _downloadService.SetProjectDetails(projectStorage);
        using var projectZipStream = await _downloadService.GetProjectArchiveAsync(cancellationToken);
        await _projectStorageService.ExtractProjectAsync(projectZipStream, cancellationToken);
        // Checked again after extraction, so a cancelled job is not logged as downloaded.
        cancellationToken.ThrowIfCancellationRequested();
        await LogSetupStepAsync(LocalizationResources.strings.Agent_ProjectDownloaded);
    }

    protected override Task<IEnumerable<PackageSource>> GetPackageSources()
    {
        return _feedsProvider.GetFeedsAsync(_startOptions.MasterJobId, _feeds);
    }

    /// <summary>
    /// This implementation uses a separate service to connect with Orchestrator
    /// </summary>
    public void SetOptions(PackagerOptions options)
    {
        // The same options object fills both parameters, as SignalR options and as Studio Web
        // options.
        _downloadService.Setup(options, options);
        _feeds = [];
    }
}
