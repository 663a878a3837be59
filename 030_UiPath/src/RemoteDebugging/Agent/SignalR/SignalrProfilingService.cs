/*
 * Uploads a job's profiling output to an Orchestrator bucket. Configure must run first, because it
 * keeps the job model and turns the project id into a bucket id. UploadResults later reads both,
 * and it quietly does nothing unless a bucket is known, collection was requested and the output
 * folder holds a .uistat file.
 */
using System.IO.Abstractions;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Executor.Debugger.Client.SignalR.Services;

namespace UiPath.RemoteDebugging.Agent.SignalR;

public class SignalrProfilingService : ISignalrProfilingService
{
    private readonly IOrchestratorBucketService _orchestratorBucketService;
    private readonly IFileSystem _fileSystem;
    private JobModelSlim? _jobModel;
    private long? _bucketId;

    public SignalrProfilingService(IOrchestratorBucketService orchestratorBucketService, IFileSystem fileSystem)
    {
        _orchestratorBucketService = orchestratorBucketService;
        _fileSystem = fileSystem;
    }

    public void Configure(ExecutionStartOptionsSlim startOptions)
    {
        _jobModel = startOptions.JobModel;
        // The project id is parsed as a number, so "42" gives bucket 42. A missing or empty id
        // leaves no bucket, and a non-numeric id makes long.Parse throw.
        _bucketId = string.IsNullOrEmpty(startOptions.ProjectStorage?.ProjectId)
        ? null
        : long.Parse(startOptions.ProjectStorage!.ProjectId!);
    }

    public async Task UploadResults(CancellationToken cancellationToken)
    {
        if (!_bucketId.HasValue ||
        _jobModel?.ProfilingOptions?.ProfilingCollectionOptions?.CollectProfilingData != true)
        {
            return;
        }

        var folder = _jobModel?.ProfilingOptions?.ProfilingOutputOptions?.ProfilingOutputPath;
        if (string.IsNullOrEmpty(folder) || !_fileSystem.Directory.Exists(folder))
        {
            return;
        }

        // If several .uistat files exist, only the first one returned is uploaded.
        var outputFile = _fileSystem.Directory.GetFiles(folder, "*.uistat").FirstOrDefault();
        if (string.IsNullOrEmpty(outputFile))
        {
            return;
        }

        // The upload is named after the folder, not the file, so output in a folder named Run1 is
        // uploaded as Run1.uistat.
        var uploadName = $"{_fileSystem.Path.GetFileName(folder)}.uistat";
        await _orchestratorBucketService
        .Upload(_bucketId.Value, outputFile, uploadName, cancellationToken);
    }
}
