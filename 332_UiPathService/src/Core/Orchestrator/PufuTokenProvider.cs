/*
 * Supplies the robot's user authentication token from the Orchestrator client and caches it; the
 * scope argument is ignored.
 */
using Nito.AsyncEx;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Models;
using UiPath.Service.Orchestrator.Core;
using UiPath.Service.Orchestrator.Models;

namespace UiPath.Service.Core.Orchestrator
{
    class PufuTokenProvider : IAccessTokenProvider
    {
        private readonly IOrchestratorClient _client;
        private readonly Guid _robotKey;

        private string _cachedToken;
        private readonly AsyncLock _lock = new AsyncLock();

        public PufuTokenProvider(IOrchestratorClient client, RobotDetails details)
        {
            _client = client;
            _robotKey = details.RobotKey;
        }

        /// <summary>
        /// The async lock serialises callers, so concurrent first calls trigger one fetch and the
        /// rest get the cached token. refresh forces a new fetch. On failure the cache is cleared
        /// and the error rethrown, so the next call fetches again.
        /// </summary>
        public async Task<string> GetAccessToken(string scope, bool refresh = false, CancellationToken ct = default)
        {
            using (await _lock.LockAsync())
            {
                if (!refresh && _cachedToken != null) return _cachedToken;

                try
                {
                    var token = await _client.GetUserAuthenticationTokenAsync(_robotKey, ct);
                    return _cachedToken = token;
                }
                catch
                {
                    _cachedToken = null;
                    throw;
                }
            }
        }
    }
}
