/*
 * Extends the ABP setting store with batch and cross-tenant reads. The per-user batch read narrows
 * the current unit of work to one tenant before querying the repository. The per-tenant and
 * per-user listings share one helper. That helper disables the MayHaveTenant filter, runs the
 * repository query once inside each tenant switcher from the tenant manager, and merges all
 * returned pairs into one dictionary.
 */
namespace UiPath.Orchestrator.Core.Settings
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using UiPath.Orchestrator.Core.Interfaces.Repositories;
    using UiPath.Orchestrator.Core.Services.MultiTenancy;
    using Abp;
    using Abp.Configuration;
    using Abp.Domain.Uow;

    public class UiSettingStore : SettingStore, IUiSettingStore
    {
        private readonly IUiSettingRepository _settingRepository;
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        private readonly UiPath.Orchestrator.Core.Services.MultiTenancy.ITenantManager _tenantManager;

        public UiSettingStore(
            IUiSettingRepository settingRepository,
            IUnitOfWorkManager unitOfWorkManager,
            UiPath.Orchestrator.Core.Services.MultiTenancy.ITenantManager tenantManager)
            : base(settingRepository, unitOfWorkManager)
        {
            _settingRepository = settingRepository;
            _unitOfWorkManager = unitOfWorkManager;
            _tenantManager = tenantManager;
        }

        [UnitOfWork]
        public async Task<IDictionary<long, string>> GetSettingValuesForUsersAsync(string name, int? tenantId, ICollection<long> userIds)
        {
            // Sets the unit of work's tenant for this query and restores the previous one on
            // dispose. A null tenant id targets host-level data.
            using (_unitOfWorkManager.Current.SetTenantId(tenantId))
            {
                return await _settingRepository.GetSettingForUsersAsync(name, tenantId, userIds);
            }
        }

        public Task<IReadOnlyDictionary<int, string>> GetSettingPerTenantAsync(string settingName) => GetGroupedSettingsAsync<int>(settingName, _settingRepository.GetSettingPerTenantAsync);

        public Task<IReadOnlyDictionary<UserIdentifier, string>> GetSettingPerUserAsync(string settingName) => GetGroupedSettingsAsync<UserIdentifier>(settingName, _settingRepository.GetSettingPerUserAsync);

        private async Task<IReadOnlyDictionary<T, string>> GetGroupedSettingsAsync<T>(string settingName, Func<string, Task<IReadOnlyDictionary<T, string>>> providerFunc)
        {
            var result = new Dictionary<T, string>();
            // Switchers are obtained before the filter is disabled. Each one is a factory whose
            // returned handle is disposed after its own pass.
            var tenantDetachers = await _tenantManager.GetDbSwitchers(_unitOfWorkManager);

            using (_unitOfWorkManager.Current.DisableFilter(AbpDataFilters.MayHaveTenant))
            {

                foreach (var tenantDetacher in tenantDetachers)
                {
                    using (tenantDetacher())
                    {
                        foreach ((T key, string value) in await providerFunc(settingName))
                        {
                            // Dictionary.Add throws when the same key comes back from two passes,
                            // so such a key aborts the whole listing with an exception.
                            result.Add(key, value);
                        }
                    }
                }
            }

            return result;
        }
    }
}
