/*
 * Packages a project and its external assemblies and uploads them as blobs to an Orchestrator
 * storage bucket. InitializeUploading must come first: it stores the job model, configures the
 * bucket service for the job's folder and the server, then creates the bucket and keeps its id.
 * UploadAll zips the project root into the temp folder and uploads the zip. It then uploads each
 * installed assembly that lies outside both the project root and the default local packages
 * folder. Each upload asks the bucket service for a write URI and sends the file stream to it;
 * Cleanup deletes the bucket.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using UiPath.NuGet;
using System.Threading.Tasks;
using System.Threading;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.CoreIpc;
using UiPath.CoreIpc.DataContracts;
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Executor.Debugger.Client.Services;
using UiPath.Executor.Debugger.Client.SignalR.Models;
using UiPath.Executor.Debugger.Client.SignalR.Services;

namespace UiPath.Studio.Plugin.Workflow.Execution.Signalr.Services
{
    public class ProjectUploadService : IProjectUploadService
    {
        private const string CreateBlobUriPart = "GetWriteUri";
        /// <summary>
        /// _jobModel and _bucketId stay unset until InitializeUploading runs, and UploadAll and
        /// Cleanup both depend on them.
        /// </summary>
        private JobModelSlim _jobModel;
        private readonly Signalr.StudioOrchestratorBucketService _orchestratorBucketService;
        private long _bucketId;
        private HttpClient _httpClient;

        public ProjectUploadService(IAccessTokenProvider accessTokenProvider)
        {
            _orchestratorBucketService = new Signalr.StudioOrchestratorBucketService(accessTokenProvider);
            _httpClient = new HttpClient();
        }

        public async Task<long> InitializeUploading(ExecutionStartOptionsSlim startOptions, string serverUrl, CancellationToken cancellationToken)
        {
            _jobModel = startOptions.JobModel;

            _orchestratorBucketService.Configure(startOptions.JobModel.FolderId, serverUrl);
            _bucketId = await _orchestratorBucketService.CreateBucket(cancellationToken);
            return _bucketId;
        }

        public async Task UploadAll(CancellationToken cancellationToken)
        {
            // For a project named Invoice this is Invoice.zip in the temp folder, uploaded under
            // the remote name Invoice.zip. An older zip is deleted first because
            // ZipFile.CreateFromDirectory fails when the destination already exists.
            var projectZipPath = Path.Combine(Path.GetTempPath(), _jobModel.ProjectName + ".zip");
            if (File.Exists(projectZipPath))
            {
                File.Delete(projectZipPath);
            }

            ZipFile.CreateFromDirectory(_jobModel.RootProjectDirectory, projectZipPath);

            using (File.OpenRead(projectZipPath))
            {
                await Upload(projectZipPath, Path.GetFileName(projectZipPath), cancellationToken);
            }

            var localNugetFolder = InstallPackageCommand.DefaultPackagesFolder;
            // Assemblies under the project root are already in the zip, and those under the
            // default packages folder are skipped. Every other assembly is uploaded with its full
            // local path as the blob name.
            foreach (var assemblyPath in _jobModel.InstallResult.Assemblies)
            {
                if (!assemblyPath.StartsWith(_jobModel.RootProjectDirectory)
                    && !assemblyPath.StartsWith(localNugetFolder))
                {
                    await Upload(assemblyPath, null, cancellationToken);
                }
            }
        }

        public Task Cleanup()
        {
            return _orchestratorBucketService.DeleteBucket(_bucketId);
        }

        private async Task Upload(string localPath, string? remotePath = null, CancellationToken cancellationToken = default)
        {
            using var fileStream = File.OpenRead(localPath);

            // When no remote path is given, the local path becomes the blob name.
            var blob = await CreateBlob(remotePath ?? localPath, cancellationToken);

            await UploadZipToBlob(fileStream, blob, cancellationToken);
        }

        private async Task UploadZipToBlob(Stream zippedProjectStream, BlobFileAccessDto blob, CancellationToken cancellationToken)
        {
            var httpRequestMessage = BlobFileRequestBuilder.BuildRequestMessage(blob);
            httpRequestMessage.Content = new StreamContent(zippedProjectStream);
            
            using var resp = await _httpClient.SendAsync(httpRequestMessage, cancellationToken);
            // A non-success status throws with the reason phrase, so in UploadAll no later file is
            // sent.
            if (!resp.IsSuccessStatusCode)
            {
                throw new Exception(string.Format(ExceptionMessages.RemoteDebugging_UploadFileError, resp.ReasonPhrase));
            }
        }

        private Task<BlobFileAccessDto> CreateBlob(string path, CancellationToken cancellationToken)
        {
            return _orchestratorBucketService.DoBlobOperation(_bucketId, path, CreateBlobUriPart, cancellationToken);
        }
    }
}
