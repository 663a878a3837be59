/*
 * Extends ABP's setting store with bulk reads: one setting's values for many users, or a setting's
 * value per tenant or per user, keyed by tenant id or UserIdentifier.
 */
using Abp;
using Abp.Configuration;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Core.Settings
{
    public interface IUiSettingStore : ISettingStore
    {
        /// <summary>
        /// Returns all setting values for specified users.
        /// </summary>
        Task<IDictionary<long, string>> GetSettingValuesForUsersAsync(string name, int? tenantId, ICollection<long> userIds);

        Task<IReadOnlyDictionary<int, string>> GetSettingPerTenantAsync(string settingName);

        Task<IReadOnlyDictionary<UserIdentifier, string>> GetSettingPerUserAsync(string settingName);
    }
}
