/*
 * Evaluates boolean LaunchDarkly flags for the feature checker, building an SDK user on every
 * call. The user's key starts as a fixed product key, is replaced by the installation id, then by
 * the current tenant's key, so flags can be targeted per installation or per tenant. The
 * installation id is read once at construction, while tenant data comes from the session on each
 * evaluation.
 */
using Abp.MultiTenancy;
using Abp.Runtime.Session;
using LaunchDarkly.Client;
using UiPath.Orchestrator.Core.Caching;
using UiPath.Orchestrator.Core.Services.Settings;

namespace UiPath.Orchestrator.FeatureFlag.LaunchDarkly
{
    public class LaunchDarklyClient : ILaunchDarklyClient
    {
        private const string TenantIdAttributeName = "TenantId";
        private const string ServiceInstanceIdAttributeName = "ServiceInstanceId";
        private const string OrchestratorKey = "Orchestrator";

        private readonly LdClient _launchDarklyInternalClient;
        private readonly IAbpSession _session;
        private readonly ITenantCache _tenantCache;
        private readonly string _installationId;

        public LaunchDarklyClient(ILaunchDarklyClientProvider launchDarklyClientProvider, IAbpSession session, ITenantCache tenantCache, IUiSettingManager uiSettingManager)
        {
            _launchDarklyInternalClient = launchDarklyClientProvider.Client;
            _session = session;
            _tenantCache = tenantCache;
            // Read only here, so with the singleton registration this value stays fixed for the
            // life of the process.
            _installationId = uiSettingManager.GetSettingValue("InstallationId", default(int?), true);
        }

        public bool BoolVariation(string key, bool defaultValue)
        {
            return _launchDarklyInternalClient.BoolVariation(key, ConstructRequestContext(), defaultValue);
        }

        private User ConstructRequestContext()
        {
            var user = new User(OrchestratorKey);

            if (!string.IsNullOrWhiteSpace(_installationId))
            {
                user.Key = _installationId;
                user.AndCustomAttribute(ServiceInstanceIdAttributeName, _installationId);
            }

            // TenantId is nullable, so a null or non-positive id skips this step; a missing tenant
            // entry, one of another cache item type, or one with a blank key leaves the
            // installation-based key in place.
            if (_session.TenantId > 0 && _tenantCache.GetOrNull(_session.TenantId.Value) is UiTenantCacheItem tenantCacheItem && !string.IsNullOrWhiteSpace(tenantCacheItem.Key))
            {
                user.Key = tenantCacheItem.Key;
                user.AndCustomAttribute(TenantIdAttributeName, tenantCacheItem.Key);
            }

            return user;
        }
    }
}
