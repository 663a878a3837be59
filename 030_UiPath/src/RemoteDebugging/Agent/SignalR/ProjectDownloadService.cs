/*
 * Downloads a debug project and its files from an Orchestrator storage bucket, then deletes that
 * bucket. Configure must run first: it stores the project name and bucket id from the start
 * options and points the bucket service at the job's folder and Orchestrator URL. GetFile,
 * GetProject and Cleanup all use that stored id.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Executor.Debugger.Client.Services;
using UiPath.Executor.Debugger.Client.SignalR.Services;
using UiPath.Executor.Debugger.Client.Utils;
using UiPath.Service.Api;
using System.Linq;
using System.Threading;

namespace UiPath.RemoteDebugging.Agent.SignalR
{
    public class ProjectDownloadService : IProjectDownloadService
    {
        private readonly ISettingsOperations _settingsOperations;
        private readonly IOrchestratorBucketService _orchestratorBucketService;
        private string _projectName;
        private long _bucketId;


        public ProjectDownloadService(ISettingsOperations settingsOperations, IOrchestratorBucketService orchestratorBucketService)
        {
            _settingsOperations = settingsOperations;
            _orchestratorBucketService = orchestratorBucketService;
        }
        public async Task Configure(ExecutionStartOptionsSlim startOptions)
        {
            _projectName = startOptions.JobModel?.ProjectName;
            var orchestratorUrl = await _settingsOperations.GetOrchestratorUrl();

            _orchestratorBucketService.Configure(startOptions.JobModel.FolderId, orchestratorUrl);
            // The project id must be a numeric string, such as "42" giving bucket 42; a null or
            // non-numeric id makes long.Parse throw.
            _bucketId = long.Parse(startOptions.ProjectStorage?.ProjectId);
        }

        public Task<Stream> GetFile(string filePath)
        {
            // The default token means this download cannot be cancelled.
            return _orchestratorBucketService.Download(_bucketId, CrossPlatformPath.ConvertToOrchestratorPath(filePath), default(CancellationToken));
        }
        public Task<Stream> GetProject()
        {
            // The archive is named after the project, so "Demo" fetches "Demo.zip".
            return _orchestratorBucketService.Download(_bucketId, $"{_projectName}.zip", default(CancellationToken));
        }

        public Task<IEnumerable<string>> GetPeerNugetFeeds()
        {
            // Bucket-backed projects offer no peer feeds, so this returns an empty sequence rather
            // than null.
            return Task.FromResult(Enumerable.Empty<string>());
        }

        public Task Cleanup()
        {
            // Deletes the whole bucket named by the stored id, not only the downloaded files.
            return _orchestratorBucketService.DeleteBucket(_bucketId);
        }
    }
}
