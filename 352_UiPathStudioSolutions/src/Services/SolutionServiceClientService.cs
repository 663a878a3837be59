/*
 * Talks to the cloud solutions API over HTTP and merges its answers with data from the Studio Web
 * client. Each public call first resolves the current connection settings, then builds a URL from
 * the settings' solutions host plus a fixed relative path, then sends a request with a tenant
 * header. Reading a solution takes two round trips: the solutions API supplies the project keys
 * and resources, then the Studio Web client supplies project names and descriptions for those
 * keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.Studio.Contracts.Desktop.Solutions;
using UiPath.Studio.OnlineServices.Models;
using UiPath.Studio.OnlineServices.Services;
using UiPath.Studio.Orchestrator.Common.Services;
using UiPath.Studio.Solutions.Models;
using UiPath.Studio.WebProjects.Models;
using UiPath.Studio.WebProjects.Services;

namespace UiPath.Studio.Solutions.Services {
    /// <summary>
    /// Uses the API client and connection-settings service inherited from CloudClientService; only
    /// the Studio Web client is kept here.
    /// </summary>
    public sealed class SolutionServiceClientService : CloudClientService, ISolutionServiceClientService {
        private readonly IStudioWebClientService _studioWebClientService;

        /// <summary>
        /// Appended to the solutions host, so every endpoint here lives under this path.
        /// </summary>
        private const string SolutionsApiRelativeUrl = "/api/v1/solutions";

        public SolutionServiceClientService(ICloudApiClient apiClient,
            IStudioWebClientService studioWebClientService,
            IConnectionSettingsService connectionSettingsService,
            IUserOperationsService userOperationsService
            )

            : base(apiClient, connectionSettingsService, userOperationsService) {
            _studioWebClientService = studioWebClientService;
        }

        /// <summary>
        /// Returns projects built from the Studio Web answer, not the solutions API answer, so a
        /// project appears only if Studio Web returns it with a non-null Id.
        /// </summary>
        public async Task<Contracts.Desktop.Solutions.Solution> GetSolutionAsync(string solutionId) {
            var connectionSettings = await GetConnectionSettingsAsync();
            var solutionsUrl = GetSolutionUrl(connectionSettings);
            // For solution id "abc" the request goes to the solutions base URL followed by
            // /abc/entities.
            var url = $"{solutionsUrl}/{solutionId}/entities";
            var solutionDto = await _apiClient.RequestAsync<SolutionDto>(new Uri(url), HttpMethod.Get,
                null, default, GetHeaders(connectionSettings), default);

            // Only the project keys are passed on; names and descriptions are filled from the
            // second call.
            var projectIds = solutionDto.Projects.Select(p => p.Key);
            var webSolutionDto = await _studioWebClientService.GetSolutionAsync(solutionId, projectIds);

            var projects = webSolutionDto.Projects
                .Where(p => p.Id != null)
                .Select(p => new  SolutionProject (){ 
                    Id = p.Id, 
                    Name = p.Name, 
                    Description = p.Description 
                })
                .ToList();
            // Resources come solely from the solutions API; entries with a null Key are dropped
            // before mapping.
            var resources = solutionDto.Resources
                .Where(r => r.Key != null)
                .Select(r => new  SolutionResource (){ 
                    Id = r.Key,
                    Name = r.Name,
                    Kind = r.Kind
                })
                .ToList();
            
            return new Contracts.Desktop.Solutions.Solution () {
                Id = webSolutionDto.Id,
                Name = webSolutionDto.Name,
                Description = "my solution",
                Projects = projects,
                Resources = resources
            };
        }

        public async Task DeleteSolutionProjectAsync(string solutionId, string projectId) {
            // Rejects a null id before any network work, so a bad call fails without touching the
            // connection settings.
            if (solutionId is null || projectId is null) {
                throw new InvalidOperationException("Invalid solution or project id");
            }

            var connectionSettings = await GetConnectionSettingsAsync();
            var solutionsUrl = GetSolutionUrl(connectionSettings);
            // For solution "s1" and project "p1" the DELETE targets the base URL followed by
            // /s1/projects/p1.
            var url = $"{solutionsUrl}/{solutionId}/projects/{projectId}";
            await this._apiClient.RequestAsync(new Uri(url), HttpMethod.Delete,
                null, default, GetHeaders(connectionSettings), default);
        }

        /// <summary>
        /// Unlike the other calls, this one reads the settings directly instead of going through
        /// GetConnectionSettingsAsync, and posts to the bare solutions URL.
        /// </summary>
        public async Task<NewSolutionDtoResponse> CreateSolutionAsync(NewSolutionDtoRequest solutionRequest)
        {
            IOnlineServicesConnectionSettings connectionSettings = await _connectionSettingsService.GetCurrentSettings();

            if (connectionSettings is null)
            {
                throw new InvalidOperationException("Cloud settings not available");
            }

            var url = GetSolutionUrl(connectionSettings);
            // The request object is serialized to JSON with Newtonsoft and sent as a UTF-8
            // application/json body.
            var httpContent = new StringContent(JsonConvert.SerializeObject(solutionRequest), Encoding.UTF8, "application/json");

            return await _apiClient.RequestAsync<NewSolutionDtoResponse>(
                new Uri(url), HttpMethod.Post, httpContent, default, GetHeaders(connectionSettings), default);
        }

        /// <summary>
        /// Posts the new project to the solution's projects collection and returns a model built
        /// from the response key and the requested name.
        /// </summary>
        public async Task<SolutionProject> CreateSolutionProjectAsync(string solutionId, NewProjectRequest newProject) {
            var solutionConnectionSetting = await GetConnectionSettingsAsync();
            var url = GetSolutionUrl(solutionConnectionSetting);
            url += $"/{solutionId}/projects";
            var httpContent = new StringContent(JsonConvert.SerializeObject(newProject), Encoding.UTF8, "application/json");

            var newProjectResponse = await _apiClient.RequestAsync<NewProjectResponse>(
                new Uri(url), HttpMethod.Post, httpContent, default, GetHeaders(solutionConnectionSetting), default);

            // Only Id and Name are set; the description is not carried from the request, and the
            // name is the one that was sent, not one read back.
            return new SolutionProject() { 
                Id = newProjectResponse.Key, 
                Name = newProject.Name  
            };
        }

        public Task SaveSolutionAsync(Contracts.Desktop.Solutions.Solution currentSolution) {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Combines the host URL with SolutionsApiRelativeUrl; every endpoint URL in this class
        /// starts here.
        /// </summary>
        private string GetSolutionUrl(IOnlineServicesConnectionSettings connectionSettings) {
            return GetSolutionsBaseUrl(connectionSettings) + SolutionsApiRelativeUrl;
        }

        private string GetSolutionsBaseUrl(IOnlineServicesConnectionSettings connectionSettings) {
            // The host comes from the SolutionsUrl entry of the settings' online service URLs,
            // turned into a full URL by GetAppUrl.
            return connectionSettings.GetAppUrl(connectionSettings.OnlineServicesUrls.SolutionsUrl);
        }

        /// <summary>
        /// Runs the inherited logged-in-user check before reading settings, then throws if no
        /// settings are available, so callers always receive non-null settings.
        /// </summary>
        private async Task<IOnlineServicesConnectionSettings> GetConnectionSettingsAsync() {
            CheckHasLoggedInUser();
            var connectionSettings = await _connectionSettingsService.GetCurrentSettings();
            if (connectionSettings is null) {
                throw new InvalidOperationException("Cloud settings not available");
            }
            return connectionSettings;
        }

        /// <summary>
        /// Each request carries the tenant id from the current settings in the X-UIPATH-TenantId
        /// header.
        /// </summary>
        private static Dictionary<string, string> GetHeaders(IOnlineServicesConnectionSettings settings) {
            return new Dictionary<string, string> {
                    { "X-UIPATH-TenantId", settings.TenantId },
                };
        }
    }
}
