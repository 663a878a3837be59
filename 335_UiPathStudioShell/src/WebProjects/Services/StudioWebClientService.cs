/*
 * Talks to the Studio Web backend on behalf of a signed-in user. Each public call first checks for
 * a signed-in user, then builds its URL from the current Studio Web URL in the connection
 * settings. The original project URL is only compared with the current one, for logging and
 * telemetry. Uploads send multipart forms with a tenant header. A project lock key switches the
 * request from POST to PUT and adds the lock header and a LockKey form field. HttpRequestException
 * during an upload is wrapped as a RecoverableException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

using Newtonsoft.Json;

using UiPath.Studio.Analytics.Contracts;
using UiPath.Shared;
using UiPath.Shared.Extensions;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.WebProject;
using UiPath.Studio.OnlineServices.Models;
using UiPath.Studio.OnlineServices.Services;
using UiPath.Studio.Plugin.Workflow.Contracts.Project;
using UiPath.Studio.Shell.LocalizationResources;
using UiPath.Studio.Shell.Utilities;
using UiPath.Studio.Shell.WebProjects.Models;

using UiPath.Service.Api;



namespace UiPath.Studio.Shell.WebProjects.Services
{
    public sealed class StudioWebClientService : IStudioWebClientService
    {
        /// <summary>
        /// Appended to the base URL for project calls. GetBaseUrl also uses it to cut a download
        /// URL back to its base.
        /// </summary>
        private const string ProjectApiRelativeUrl = "/backend/api/Project/";

        private const string StudioProjectApiRelativeUrl = "/backend/api/Studio/Project/";

        /// <summary>
        /// Sent on uploads whenever the project holds a lock key. The same key is also added to the
        /// form as LockKey.
        /// </summary>
        private const string LockProjectHeader = "x-UiPath-SW-LockKey";

        /// <summary>
        /// In this class, only UploadProjectForSapAsync sets these headers, from the package id and
        /// version.
        /// </summary>
        internal const string PackageNameHeader = "x-UiPath-SW-PackageName";

        internal const string PackageVersionHeader = "x-UiPath-SW-PackageVersion";

        private readonly IUserOperationsService _userOperationsService;
        private readonly ICloudApiClient _apiClient;
        private readonly IConnectionSettingsService _connectionSettingsService;
        private readonly UiPath.Studio.Analytics.Contracts.ITelemetryProvider _telemetryProvider;

        public StudioWebClientService(
            IUserOperationsService userOperationsService,
            ICloudApiClient apiClient,
            IConnectionSettingsService connectionSettingsService,
            UiPath.Studio.Analytics.Contracts.ITelemetryProvider telemetryProvider)
        {
            _userOperationsService = userOperationsService;
            _apiClient = apiClient;
            _connectionSettingsService = connectionSettingsService;
            _telemetryProvider = telemetryProvider;

            // The status handler and the User-Agent header are set once on the injected client at
            // construction, not per request.
            _apiClient.SetStatusCodeHandler(StatusCodeHandlerAsync);
            _apiClient.AddDefaultRequestHeader("User-Agent", UiPathHttpHeaders.GetUserAgentValue(TelemetryHelpers.StudioApplicationName));
        }

        /// <summary>
        /// Returns everything before the first occurrence of the project API path, so the input
        /// must contain that path. For example, '{base}/backend/api/Project/42/Archive' gives
        /// '{base}'.
        /// </summary>
        public string GetBaseUrl(string downloadProjectUrl)
        {
            var idx = downloadProjectUrl.IndexOf(ProjectApiRelativeUrl);

            return downloadProjectUrl[..idx];
        }

        public async Task<string> GetStudioWebUrlAsync()
        {
            var connectionSettings = await _connectionSettingsService.GetCurrentSettings();

            // Null when the current connection settings hold no data.
            return connectionSettings.HasData
                ? connectionSettings.GetAppUrl(connectionSettings.OnlineServicesUrls.StudioWebUrl)
                : null;
        }

        /// <summary>
        /// Builds '{base}/backend/api/Project/{id}/Archive' from the current Studio Web URL and
        /// only compares requestedBaseUrl with it. Returns the response content without reading it.
        /// </summary>
        public async Task<HttpContent?> DownloadProjectAsync(string requestedBaseUrl, string projectId)
        {
            CheckHasLoggedInUser();
            var url = await GetProjectDownloadUrlAsync(requestedBaseUrl, projectId);
            var response = await _apiClient.GetAsync(url);
            return response.Content;
        }

        public async Task<ProjectDto> GetProjectAsync(WebProject webProject)
        {
            CheckHasLoggedInUser();
            var url = await GetProjectUrlAsync(webProject);

            return await _apiClient.RequestAsync<ProjectDto>(new(url), HttpMethod.Get);
        }

        /// <summary>
        /// General upload: sends the entry points and adds no extra headers.
        /// </summary>
        public Task<ProjectDto> UploadProjectAsync(
            WebProject webProject, string entrypointsJson, MemoryStream archiveStream) => UploadProjectAsync(webProject, archiveStream, updateHeaders: null, entrypointsJson: entrypointsJson);

        /// <summary>
        /// SAP upload: sends no entry points. It adds the package name and version headers through
        /// the callback, which runs after the tenant and lock headers are set.
        /// </summary>
        public async Task<ProjectDto> UploadProjectForSapAsync(
            WebProject webProject, MemoryStream archiveStream, SaveInCloudForSapArgs args) =>
                await UploadProjectAsync(webProject, archiveStream, updateHeaders: headers =>
                {
                    headers[PackageNameHeader] = args.Package.Id;
                    headers[PackageVersionHeader] = args.Package.Version;
                });

        /// <summary>
        /// PUTs to '{project}/Lock' a body holding the project's current lock key, which may be
        /// null, and the user's email as the lock name.
        /// </summary>
        public async Task<ProjectLockDto> GetProjectLockAsync(WebProject webProject)
        {
            CheckHasLoggedInUser();
            var url = await GetProjectUrlAsync(webProject);
            var lockUrl = new Uri($"{url}/Lock");

            var connectionSettings = await _connectionSettingsService.GetCurrentSettings();
            var content = new StringContent(JsonConvert.SerializeObject(new ProjectLockDto
            {
                LockKey = webProject.LockKey,
                LockName = connectionSettings.UserEmailAddress
            }), Encoding.UTF8, "application/json");

            return await _apiClient.RequestAsync<ProjectLockDto>(lockUrl, HttpMethod.Put, content);
        }

        /// <summary>
        /// Releases the lock named by lockKey, not the key stored on webProject, with a DELETE on
        /// '{project}/Lock/{lockKey}'.
        /// </summary>
        public async Task ReleaseProjectLockAsync(WebProject webProject, string lockKey)
        {
            CheckHasLoggedInUser();
            var url = await GetProjectUrlAsync(webProject);

            var lockUrl = new Uri($"{url}/Lock/{lockKey}");
            await _apiClient.DeleteAsync(lockUrl);
        }

        /// <summary>
        /// Posts changes to '{base}/backend/api/Studio/Project/{id}/BulkUpdate' as form parts:
        /// fileMap with the serialized operations, entrypoints, and an optional DeltaArchive. The
        /// URL stays the same with or without a lock. A lock key only switches POST to PUT and adds
        /// the lock header and form field.
        /// </summary>
        public async Task<ProjectDto> UploadPartialProjectAsync(
            WebProject webProject, IEnumerable<ProjectBulkUpdateOperationDto> updateOperations, string entrypointsJson, MemoryStream? archiveStream = null)
        {
            try
            {
                CheckHasLoggedInUser();

                var importUrl = await GetBulkUpdateUrlAsync(webProject);

                var method = HttpMethod.Post;

                var connectionSettings = await _connectionSettingsService.GetCurrentSettings();
                // The tenant id comes from the current settings and is null when they are null.
                var headers = new Dictionary<string, string> { { "X-UIPATH-TenantId", connectionSettings?.TenantId } };


                var form = new MultipartFormDataContent();
                var fileMapContent = new StringContent(JsonConvert.SerializeObject(updateOperations), Encoding.UTF8, "application/json");
                var entrypointsContent = new StringContent(entrypointsJson, Encoding.UTF8, "application/json");

                form.Add(fileMapContent, "fileMap");
                form.Add(entrypointsContent, "entrypoints");

                if (archiveStream != null)
                {
                    var contentStream = new StreamContent(archiveStream);
                    contentStream.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                    form.Add(contentStream, "DeltaArchive", "archive.uip");
                }

                if (webProject.LockKey != null)
                {
                    headers[LockProjectHeader] = webProject.LockKey;

                    form.Add(new StringContent(webProject.LockKey), "LockKey");
                    method = HttpMethod.Put;
                }

                return await _apiClient.RequestAsync<ProjectDto>(
                    new(importUrl),
                    method,
                    form,
                    headers: headers);
            }
            catch (HttpRequestException e)
            {
                // Only HttpRequestException is wrapped as a recoverable save-in-cloud failure.
                // Other exceptions pass through unchanged.
                throw new RecoverableException(
                    ExceptionMessages.SaveInCloud_Failed,
                    innerException: e);
            }
        }

        /// <summary>
        /// Without a lock key the archive is POSTed to the import endpoint. With a lock key it is
        /// PUT to the project's own URL. StreamContent reads the archive from the stream's current
        /// position.
        /// </summary>
        private async Task<ProjectDto> UploadProjectAsync(
            WebProject webProject, MemoryStream archiveStream, Action<IDictionary<string, string>>? updateHeaders, string? entrypointsJson = null)
        {
            try
            {
                CheckHasLoggedInUser();

                var importUrl = await GetImportUrlAsync(webProject);

                var method = HttpMethod.Post;

                var connectionSettings = await _connectionSettingsService.GetCurrentSettings();
                var headers = new Dictionary<string, string> { { "X-UIPATH-TenantId", connectionSettings?.TenantId } };


                var form = new MultipartFormDataContent();
                form.Add(new StreamContent(archiveStream), "UploadFile", "archive.uip");

                if (entrypointsJson != null)
                {
                    var entrypointsContent = new StringContent(entrypointsJson, Encoding.UTF8, "application/json");
                    form.Add(entrypointsContent, "entrypoints");
                }

                if (webProject.LockKey != null)
                {
                    headers[LockProjectHeader] = webProject.LockKey;

                    form.Add(new StringContent(webProject.LockKey), "LockKey");
                    method = HttpMethod.Put;
                }

                // Runs last, so a callback can overwrite the tenant or lock header.
                updateHeaders?.Invoke(headers);

                return await _apiClient.RequestAsync<ProjectDto>(
                    new(importUrl),
                    method,
                    form,
                    headers: headers);
            }
            catch (HttpRequestException e)
            {
                throw new RecoverableException(
                    ExceptionMessages.SaveInCloud_Failed,
                    innerException: e);
            }
        }

        /// <summary>
        /// Throws a 401 CloudHttpException before any URL is built, so no request is sent without a
        /// signed-in user.
        /// </summary>
        private void CheckHasLoggedInUser()
        {
            if (!_userOperationsService.HasLoggedInUser())
            {
                throw new CloudHttpException(HttpStatusCode.Unauthorized, strings.WebProject_UnauthorizedError_Message);
            }
        }

        private async Task<string> GetProjectUrlAsync(WebProject webProject)
        {
            var studioWebUrl = await GetValidatedBaseUrlAsync(webProject.BaseUrl);

            return $"{studioWebUrl}{ProjectApiRelativeUrl}{webProject.ProjectId}";
        }

        private async Task<string> GetProjectDownloadUrlAsync(string originalBaseUrl, string projectId)
        {
            var studioWebUrl = await GetValidatedBaseUrlAsync(originalBaseUrl);

            return $"{studioWebUrl}{ProjectApiRelativeUrl}{projectId}/Archive";
        }

        /// <summary>
        /// Example: with no lock the URL is '{base}/backend/api/Project/Import', and with a lock it
        /// is '{base}/backend/api/Project/{id}'.
        /// </summary>
        private async Task<string> GetImportUrlAsync(WebProject webProject)
        {
            if (webProject.LockKey == null)
            {
                var studioWebUrl = await GetValidatedBaseUrlAsync(webProject.BaseUrl);

                return $"{studioWebUrl}/backend/api/Project/Import";
            }

            return await GetProjectUrlAsync(webProject);
        }

        private async Task<string> GetBulkUpdateUrlAsync(WebProject webProject)
        {
            var studioWebUrl = await GetValidatedBaseUrlAsync(webProject.BaseUrl);
            return $"{studioWebUrl}{StudioProjectApiRelativeUrl}{webProject.ProjectId}/BulkUpdate";
        }

        /// <summary>
        /// Returns the current Studio Web URL in every case. A mismatch with the original URL is
        /// logged and reported, not rejected.
        /// </summary>
        private async Task<string> GetValidatedBaseUrlAsync(string originalBaseUrl)
        {
            var currentBaseUrl = await GetStudioWebUrlAsync();

            CheckIfBaseUrlsAreSame(currentBaseUrl, originalBaseUrl);

            return currentBaseUrl;
        }

        /// <summary>
        /// Returns 2xx and 423 Locked responses unchanged. Every other status becomes a
        /// CloudHttpException carrying the status code and reason phrase.
        /// </summary>
        public static async Task<HttpResponseMessage> StatusCodeHandlerAsync(HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode || response.StatusCode == (HttpStatusCode)423 /* Locked: not named in .NET Framework */)
            {
                return response;
            }

            throw new CloudHttpException(response.StatusCode, response.ReasonPhrase);
        }

        /// <summary>
        /// An empty original URL skips the check. Otherwise both strings are parsed and compared as
        /// Uri objects. A parse failure, including a null current URL, is traced and counted as a
        /// mismatch, which produces a trace warning and a telemetry event.
        /// </summary>
        private void CheckIfBaseUrlsAreSame(string currentUrl, string originalUrl)
        {
            if (string.IsNullOrEmpty(originalUrl))
            {
                return;
            }

            bool areTheSame = false;
            try
            {
                var currentUri = new Uri(currentUrl);
                var originalUri = new Uri(originalUrl);

                areTheSame = currentUri.Equals(originalUri);
            }
            catch (Exception ex)
            {
                ex.Trace();
            }

            if (!areTheSame)
            {
                Trace.TraceWarning("GetValidatedBaseUrlAsync - studioweb original url and the current studioweb url do not match");
                _telemetryProvider.FireEvent("Project.ProjectUrlMismatch");
            }
        }
    }
}
