/*
 * Creates a Kibana space for a tenant and then stores the tenant feature value
 * Features.KibanaIntegration.Enabled as true. The request is refused unless the global Kibana
 * setting is on and the tenant's license is registered and unexpired. The space is keyed by the
 * tenant's cache key, and any non-null message from the Kibana manager aborts the call before the
 * feature is set.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Abp.MultiTenancy;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.Caching;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Orchestrator.Core.Services.Features;
using UiPath.Orchestrator.Core.Services.Licenses;
using UiPath.Orchestrator.Core.Settings;
using UiPath.Orchestrator.Resources.Enums;

namespace UiPath.Orchestrator.Application.Provisioning
{
    public class KibanaSpaceProvisioner : IKibanaSpaceProvisioner
    {
        private readonly IKibanaManager _kibanaManager;
        private readonly IUiFeatureValueStore _features;
        private readonly ILicenseManager _licenseManager;
        private readonly ITenantCache _tenantCache;
        private readonly ISettingsProvider _settingsProvider;

        public KibanaSpaceProvisioner(
            IKibanaManager kibanaManager,
            IUiFeatureValueStore features,
            ILicenseManager licenseManager,
            ITenantCache tenantCache,
            ISettingsProvider settingsProvider)
        {
            _kibanaManager = kibanaManager;
            _features = features;
            _licenseManager = licenseManager;
            _tenantCache = tenantCache;
            _settingsProvider = settingsProvider;
        }

        public async Task ProvisionKibanaSpace(int tenantId, Dictionary<string, object> payload)
        {
            if (!await IsKibanaIntegrationFeatureEnabledAsync(tenantId))
            {
                throw new BusinessConflictException(ErrorCode.FeatureDisabled, "KibanaIntegration_FeatureDisabled");
            }

            var tenantCacheItem = _tenantCache.GetOrNull(tenantId);
            string message;

            // A missing cache item or an empty key is reported as an invalid "tenant" argument
            // without calling Kibana.
            if (string.IsNullOrEmpty((tenantCacheItem as UiTenantCacheItem)?.Key))
            {
                message = "tenant";
            }
            else
            {
                message = await _kibanaManager.CreateSpaceAsync((tenantCacheItem as UiTenantCacheItem)?.Key, payload);
            }

            // Only a null result lets the call go on to set the feature; any text becomes the
            // invalid-argument message.
            if (message != null)
            {
                throw new BadRequestException(ErrorCode.InvalidArgument, LocalizableMessage.Create("InvalidArgument", message));
            }

            await _features.SetTenantFeatureValueAsync(tenantId, "Features.KibanaIntegration.Enabled", bool.TrueString);
        }

        private async Task<bool> IsKibanaIntegrationFeatureEnabledAsync(int tenantId)
        {
            if (!_settingsProvider.IsKibanaIntegrationEnabled())
            {
                return false;
            }

            var license = await _licenseManager.GetLicenseAsync(tenantId);
            // A null license makes Unregistred null, which is not false, so the check fails;
            // likewise a null IsExpired counts as expired. Only Unregistred false with IsExpired
            // false returns true.
            return !(license?.Unregistred != false || (license?.IsExpired ?? true));
        }
    }
}
