/*
 * Keeps the one web project linked by Setup and reports whether the signed-in user can reach it.
 * Lock and project calls are forwarded to the Studio Web client along with that stored project.
 * RefreshAsync also runs whenever the connection settings change. It probes access by fetching the
 * remote project, then raises AccessChanged with either a no-project result or an access result
 * whose error is null on success.
 */
using System;
using System.Net;
using System.Threading.Tasks;

using UiPath.Shared;
using UiPath.Shared.Extensions;
using UiPath.Studio.OnlineServices.Services;
using UiPath.Studio.OnlineServices.Models;
using UiPath.Studio.Shell.LocalizationResources;
using UiPath.Studio.Shell.Utilities;
using UiPath.Studio.Shell.WebProjects.Models;

namespace UiPath.Studio.Shell.WebProjects.Services
{
    internal sealed class WebProjectAccessService : IWebProjectAccessService
    {
        /// <summary>
        /// Null until Setup is called. While it is null, RefreshAsync reports that no web project
        /// is linked.
        /// </summary>
        private WebProject? _webProject;
        private readonly IStudioWebClientService _studioWebClientService;
        private readonly IConnectionSettingsService _connectionSettingsService;
        private readonly IUserOperationsService _userOperationsService;

        public WebProjectAccessService(
            IStudioWebClientService studioWebClientService,
            IConnectionSettingsService connectionSettingsService,
            IUserOperationsService userOperationsService)
        {
            _studioWebClientService = studioWebClientService;
            _connectionSettingsService = connectionSettingsService;
            _userOperationsService = userOperationsService;
            // Each connection change triggers a refresh for as long as this service lives.
            _connectionSettingsService.ConnectionChanged += ConnectionSettingsService_ConnectionChanged;
        }

        public event EventHandler<WebProjectAccessEventArgs> AccessChanged;

        private bool IsSignedIn => _userOperationsService.HasLoggedInUser();

        public void Setup(WebProject webProject)
        {
            _webProject = webProject;
        }

        /// <summary>
        /// The order of checks matters. Being signed out wins over any exception. Next, 401 and 403
        /// map to the unauthorized message. Anything else falls back to the exception's own
        /// message.
        /// </summary>
        public string GetWebProjectAccessError(Exception ex)
        {
            if (!IsSignedIn)
            {
                return strings.WebProject_UnauthenticatedError_Message;
            }

            if (ex is CloudHttpException cloudHttpException)
            {
                if (cloudHttpException.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
                {
                    return strings.WebProject_UnauthorizedError_Message;
                }
            }

            return ex.Message;
        }

        public async Task<ProjectLockDto> GetProjectLockAsync()
        {
            return await _studioWebClientService.GetProjectLockAsync(_webProject);
        }

        public Task ReleaseProjectLockAsync(string lockKey)
        {
            return _studioWebClientService.ReleaseProjectLockAsync(_webProject, lockKey);
        }

        public async Task<ProjectDto> GetRemoteProjectAsync()
        {
            if (!IsSignedIn)
            {
                // Fails before any request is sent when the user is signed out.
                // GetWebProjectAccessError then returns the unauthenticated message, because its
                // sign-in check comes first.
                throw new CloudHttpException(HttpStatusCode.Forbidden, strings.WebProject_UnauthenticatedError_Message);
            }

            return await _studioWebClientService.GetProjectAsync(_webProject);
        }

        public async Task RefreshAsync()
        {
            var studioWebUrl = await _studioWebClientService.GetStudioWebUrlAsync();

            if (_webProject == null)
            {
                AccessChanged?.Invoke(this, WebProjectAccessEventArgs.NoWebProject(studioWebUrl));
                return;
            }

            var error = await GetWebProjectAccessErrorAsync();

            // Raised after every probe, even a successful one, in which case the error is null.
            AccessChanged?.Invoke(this, WebProjectAccessEventArgs.AccessError(studioWebUrl, error));
        }

        private async Task<string> GetWebProjectAccessErrorAsync()
        {
            if (_webProject == null)
            {
                return strings.WebProject_NoLinkedWebProject_Message;
            }

            try
            {
                // Call GetProjectAsync to check if the user has permission to view the linked cloud project
                await GetRemoteProjectAsync();
            }
            catch (Exception ex)
            {
                // Any exception, not only an HTTP one, is traced and turned into a message for the
                // user.
                ex.Trace();
                return GetWebProjectAccessError(ex);
            }

            return null;
        }

        /// <summary>
        /// async void, so whoever raises the event does not wait for the refresh to finish.
        /// </summary>
        private async void ConnectionSettingsService_ConnectionChanged(object sender, ConnectionStatusEventArgs ev)
        {
            await RefreshAsync();
        }
    }
}
