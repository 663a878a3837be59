/*
 * Declares the contract for Setting entities keyed by setting key and partition, with an optional
 * user id: lookup by id or key, bulk create-or-update and bulk read by partition global id,
 * delete, string and bool reads of one key for a partition id, and per-user reads.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Application.Services.Interfaces
{
    public interface ISettingService
    {
        Task<Setting> GetAsync(long settingId);

        Task<Setting> GetAsync(string settingKey, int partitionId);

        /// <summary>
        /// Writes and GetBulkAsync address the partition by Guid global id, while the single-key
        /// reads take the integer partition id, so callers may need both forms.
        /// </summary>
        Task<IEnumerable<Setting>> CreateOrUpdateSettingsAsync(
            IEnumerable<Setting> settings, Guid partitionGlobalId, Guid? userId = null);

        Task<bool> DeleteAsync(Setting setting);

        Task<string> GetPartitionSpecificOrDefaultSettingAsync(string settingKey, int partitionId);

        Task<bool> GetBoolKeyValuePartitionSpecificOrDefaultAsync(string settingKey, int partitionId);

        Task<Setting> GetSettingByUserAsync(string settingKey, Guid? userId = null);

        Task<Setting> GetEffectiveUserSettingAsync(string settingKey, Guid? userId = null);

        Task<IEnumerable<Setting>> GetBulkAsync(
            IEnumerable<string> settingKeys, Guid partitionGlobalId, Guid? userId = null);

        Task<IEnumerable<Setting>> GetBulkPartitionSpecificOrDefaultSettingsAsync(
            IEnumerable<string> settingKeys, int partitionId);
    }
}
