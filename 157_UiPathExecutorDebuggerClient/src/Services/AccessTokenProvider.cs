/*
 * Caches one access token fetched through the studio agent operations and returns it until a
 * refresh is requested. The first call always fetches, because the cache starts null. Every fetch
 * sends the refresh flag and a fixed scope string.
 */
using System;
using System.Threading.Tasks;
using UiPath.Service.Api;

namespace UiPath.Executor.Debugger.Client.Services
{
    public class AccessTokenProvider : IAccessTokenProvider
    {
        private string _token;
        private readonly IStudioAgentOperations _studioOperationsService;

        public AccessTokenProvider(IStudioAgentOperations studioOperations)
        {
            _studioOperationsService = studioOperations;
        }

        public async Task<string> GetTokenAsync(bool shouldRefresh, System.Threading.CancellationToken cancellationToken = default)
        {
            // When nothing is cached yet, the flag is forced to true, so the first request also
            // carries Refresh = true.
            shouldRefresh = _token is null || shouldRefresh;

            if (shouldRefresh)
            {
                var args = CreateGetAccessTokenStudioArgs(shouldRefresh);
                _token = await _studioOperationsService.GetAccessToken(args, cancellationToken);
            }

            return _token;
        }

        /// <summary>
        /// This method is virtual, so a subclass can override the arguments sent with each fetch.
        /// </summary>
        protected virtual GetAccessTokenStudioArgs CreateGetAccessTokenStudioArgs(bool shouldRefresh)
        {
            return new GetAccessTokenStudioArgs()
            {
                Refresh = shouldRefresh,
                Scope = "Orchestrator DataService",
            };
        }
    }
}
