/*
 * Loads the Data Service entity definitions for the current connection, caches them as an
 * EntitiesContext and raises ContextChanged after each refresh. The parameterless RefreshAsync
 * first gets possibly changed connection settings through the updater, which may ask the user to
 * confirm. The overload then rebuilds the context while holding a semaphore. GetContextAsync reads
 * the cache under the same semaphore, so a reader waits for any refresh in progress. Refresh does
 * nothing while the "EnableEntities" profile flag is off. A failed fetch leaves the context null,
 * which also makes SupportsEntities false.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;
using RestSharp;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Entities.Desktop.Common.Services;
using UiPath.Studio.Entities.Models;
using UiPath.Studio.OnlineServices.Models;
using UiPath.Studio.Orchestrator.Common.Services;
using UiPath.Studio.Shared;
using UiPath.Studio.OnlineServices.Services;
using UiPath.DataService.Core.Models;
using UiPath.RestAPI;
using EntitiesContext = UiPath.Studio.Entities.Models.EntitiesContext;
using System;
using System.Threading;

namespace UiPath.Studio.Orchestrator.Entities.Services
{
    public class EntitiesService : ICloudEntitiesService
    {
        private readonly IConnectionSettingsUpdater _connectionSettingsUpdater;
        private readonly IProfile _profile;
        private readonly IRestApi _restApi;
        /// <summary>
        /// Null before the first refresh, when the settings have no data, or after a failed fetch.
        /// It is written only while _semaphore is held.
        /// </summary>
        private EntitiesContext _entitiesContext;
        /// <summary>
        /// One slot, so a refresh and a read never overlap.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        public EntitiesService(
            IConnectionSettingsUpdater connectionSettingsUpdater,
            IProfile profile,
            IRestApi restApi)
        {
            _connectionSettingsUpdater = connectionSettingsUpdater;
            _profile = profile;
            _restApi = restApi;
        }

        public event System.EventHandler<IEntitiesContext> ContextChanged;

        /// <summary>
        /// True only after a refresh that fetched and parsed the entities successfully.
        /// </summary>
        public bool SupportsEntities => _entitiesContext != null;

        public async Task RefreshAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            // The IsUpdated flag is discarded, so the context is rebuilt even when the URL did not
            // change. If the user declined a change, the settings are null and the context is
            // cleared.
            var (connectionSettings, _) = await _connectionSettingsUpdater.UpdateAsync(LocalizationResources.strings.Cloud_ServerUrlChanged_RefreshConfirmation);
            await RefreshAsync(connectionSettings, cancellationToken);
        }

        public async Task RefreshAsync(IOnlineServicesConnectionSettings connectionSettings, CancellationToken cancellationToken = default(CancellationToken))
        {
            // With the flag off, the method returns before touching the cache or raising the
            // event, so any earlier context remains.
            if (!_profile.GetFlag("EnableEntities"))
            {
                return;
            }
            
            await _semaphore.WaitAsync();
            try
            {
                // Cleared before fetching, so missing data, a failed fetch or a cancellation
                // leaves null rather than the old context.
                _entitiesContext = null;
                if (connectionSettings?.HasData ?? false)
                {
                    // The token is checked once, after the semaphore is taken. If it throws, the
                    // finally block releases the semaphore and no event is raised.
                    cancellationToken.ThrowIfCancellationRequested();
                    _entitiesContext = await GetContextAsync(connectionSettings);
                }
            }
            finally
            {
                _semaphore.Release();
            }

            // Raised after the semaphore is released, so a handler can call GetContextAsync
            // without waiting on this refresh.
            ContextChanged?.Invoke(this, _entitiesContext);
        }

        public async Task<IEntitiesContext> GetContextAsync()
        {
            try
            {
                // Waits until any running refresh has released the semaphore, then returns the
                // cached context.
                await _semaphore.WaitAsync();
                return _entitiesContext;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Any exception from the request, the JSON parsing or the URL building is traced, and null
        /// is returned.
        /// </summary>
        private async Task<EntitiesContext> GetContextAsync(IOnlineServicesConnectionSettings connectionSettings)
        {
            try
            {
                var context = new EntitiesContext();

                context.IsCloudStoreUrl = connectionSettings.IsCloud;

                // Request path relative to the connection's server. The raw JSON is kept alongside
                // the parsed container.
                var response = await _restApi.ExecuteGetRequestAsync(connectionSettings, "/dataservice_/api/Entity/all");
                context.EntitiesJson = response.Content;
                context.EntitiesContainer = JsonConvert.DeserializeObject<EntitiesContainer>(response.Content);
                
                // The store URL is built from the same server URL plus the entities path.
                context.StoreUrl = OnlineServicesConnectionSettings.GetResourceUrl(connectionSettings.ServerUrl, "/dataservice_/entities");
                context.TenantName = connectionSettings.Tenant;
                return context;
            }
            catch (Exception e)
            {
                e.Trace();
            }

            return null;
        }
    }
}
