/*
 * Calls the solutions builder service for the project's current solution. Each request resolves
 * the solution through the solution endpoint and builds a URL under /api/v1/solutions/{solutionId}
 * via GetSettingsAsync. It also sends the tenant id from the same settings as a header.
 * AddResourceToSolution posts the resource to the project first, then registers the returned key,
 * kind and name with the solution endpoint. GetSolutionUrl returns the bare solution URL, or an
 * empty string when cancelled up front or when there is no solution.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.Studio.Contracts.Desktop.Solutions;
using UiPath.Studio.OnlineServices.Models;
using UiPath.Studio.OnlineServices.Services;
using UiPath.Studio.Orchestrator.Common.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow.Solutions;
using UiPath.Studio.Shared;

namespace UiPath.Studio.Plugin.Workflow.Widgets.NetCoreWindows.Views.SolutionResource.Services
{
    // This service wraps calls to the Resource API of SolutionBuilder.
    internal class SolutionResourcesInfoService : CloudClientService, ISolutionResourcesInfoService
    {
        private readonly IProjectWrapper _projectWrapper;
        private readonly ISolutionServiceProjectEndpoint _solutionService;
        /// <summary>
        /// GetSettingsAsync appends the solution id after this path.
        /// </summary>
        private const string SolutionsApiRelativeUrl = "/api/v1/solutions";

        public SolutionResourcesInfoService(
            ICloudApiClient apiClient,
            IProjectWrapper projectWrapper,
            IUserOperationsService userOperationsService,
            ISolutionServiceProjectEndpoint solutionService,
            IConnectionSettingsService connectionSettingsService)
            : base(apiClient, connectionSettingsService, userOperationsService)
        {
            _projectWrapper = projectWrapper;
            _solutionService = solutionService;
        }

        public async Task<SolutionResourceInfo> GetSolutionResourceInfoAsync(string resourceKind)
        {
            var solution = await _solutionService.GetSolution();
            // The solution may be null, in which case GetSettingsAsync receives a null id.
            var solutionId = solution?.Id;
            var settings = await GetSettingsAsync(solutionId);

            // Gives .../solutions/{id}/resources/search. The query replaces any existing one with
            // the lowercased kind, for example "Queue" becomes kind=queue.
            settings.UriBuilder.AppendToPath($"resources/search");
            settings.UriBuilder.Query = $"kind={resourceKind.ToLower()}";

            try
            {
                var response =
                    await _apiClient.RequestAsync<SolutionResourceInfo>(
                        settings.UriBuilder.Uri,
                        HttpMethod.Get,
                        headers: GetHeaders(settings.TenantId));

                return response;
            }
            catch (CloudHttpException e)
            {
                e.Trace();
                // Only CloudHttpException is caught. It is traced and rethrown with the same
                // status code and a fixed message; other exceptions propagate unchanged.
                throw new CloudHttpException(e.StatusCode,  "Solution Service is not available.");
            }
        }

        public async Task<JObject> AddResourceToSolution(Resource resource, Folder folder)
        {
            var postFolder = new PostFolderPayload(folder.Key, folder.Path, folder.FullyQualifiedName);
            var postResource = new PostResourcePayload(resource.Key, resource.Kind.ToString().ToLower(), postFolder);
            var requestContent = new StringContent(JsonConvert.SerializeObject(postResource), Encoding.UTF8, "application/json");
            
            var projectId = _projectWrapper.GetProjectId();
            var solution = await _solutionService.GetSolution();
            var solutionId = solution?.Id;

            var settings = await GetSettingsAsync(solutionId);
            // Targets .../solutions/{solutionId}/projects/{projectId}/resources.
            settings.UriBuilder.AppendToPath($"projects/{projectId}/resources");

            var resourceResponse =
                await _apiClient.RequestAsync<JObject>(
                    settings.UriBuilder.Uri,
                    HttpMethod.Post, headers: GetHeaders(settings.TenantId), content: requestContent);

            // The response must carry key, kind and name. If any is missing, it throws before the
            // solution endpoint is updated.
            if (!resourceResponse.TryGetValue("key", out var key) ||
                !resourceResponse.TryGetValue("kind", out var kind) ||
                !resourceResponse.TryGetValue("name", out var name))
            {
                throw new InvalidOperationException("Failed to add the resource to the solution.");
            }

            await _solutionService.AddSolutionResource(key.ToString(), kind.ToString().ToLower(), name.ToString());

            return resourceResponse;
        }

        public Task<Solution> GetSolution()
        {
            return _solutionService.GetSolution();
        }

        public async Task<string> GetSolutionUrl(CancellationToken ct)
        {
            // Cancellation is checked only here; the token is not passed to the later calls.
            if (ct.IsCancellationRequested)
            {
                return string.Empty;
            }

            var solutionInfo = await _solutionService.GetSolution();
            var solutionId = solutionInfo?.Id;

            if (solutionId is null)
            {
                return string.Empty;
            }

            var settings = await GetSettingsAsync(solutionId);
            return settings.UriBuilder.Uri.ToString();
        }

        private async Task<(UriBuilder UriBuilder, string TenantId)> GetSettingsAsync(string solutionId)
        {
            // Callers append further path segments to the UriBuilder returned here.
            var result = await GetServiceSettingsAsync("solutionsbuilder", SolutionsApiRelativeUrl);

            result.UriBuilder.AppendToPath(solutionId);
            return result;
        }

        private static Dictionary<string, string> GetHeaders(string tenantId)
        {
            return new Dictionary<string, string> { { "X-UIPATH-TenantId", tenantId } };
        }
    }
}
