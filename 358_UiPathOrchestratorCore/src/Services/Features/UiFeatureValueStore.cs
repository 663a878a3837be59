using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Application.Features;
using Abp.Configuration;
using Abp.Dependency;
using UiPath.Orchestrator.Core.Settings;

namespace UiPath.Orchestrator.Core.Services.Features
{
    /// <summary>
    /// The tenants' feature values (also the framework's store, which its feature checker reads): a
    /// tenant's own stored value of the feature's name, as the tenants' "Features.*" values are kept.
    /// </summary>
    public class UiFeatureValueStore : IUiFeatureValueStore, IFeatureValueStore, ITransientDependency
    {
        private readonly IUiSettingStore _settingStore;

        public UiFeatureValueStore(IUiSettingStore settingStore)
        {
            _settingStore = settingStore;
        }

        public async Task<string> GetValueOrNullAsync(int tenantId, Feature feature) =>
            (await _settingStore.GetSettingOrNullAsync(tenantId, null, feature.Name))?.Value;

        public string GetValueOrNull(int tenantId, Feature feature) =>
            _settingStore.GetSettingOrNull(tenantId, null, feature.Name)?.Value;

        public async Task<IList<int>> GetTenantIdsByFeatureValueAsync(string featureName, string value) =>
            (await _settingStore.GetSettingPerTenantAsync(featureName)).Where(p => p.Value == value).Select(p => p.Key).ToList();

        public async Task SetTenantFeatureValueAsync(int tenantId, string featureName, string value)
        {
            var setting = new SettingInfo(tenantId, null, featureName, value);
            if (await _settingStore.GetSettingOrNullAsync(tenantId, null, featureName) == null)
            {
                await _settingStore.CreateAsync(setting);
            }
            else
            {
                await _settingStore.UpdateAsync(setting);
            }
        }
    }
}
