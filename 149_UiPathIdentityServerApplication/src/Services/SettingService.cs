/*
 * Reads and writes per-partition and per-user settings in the database, with fallback to the host
 * partition when a partition has no value of its own. Lookups that involve a key and a partition
 * resolve the host partition through the partition service and query the settings table directly,
 * falling back in the order the caller needs. Writes go through CreateOrUpdateSettingsAsync: it
 * optionally translates keys from a scoped caller, validates the batch, encrypts or normalizes
 * values, and merges them into tracked rows before one SaveChangesAsync. Every query passes the
 * ambient cancellation token from CancellationTokenProvider.Current.
 */
using IdentityServer4.Extensions;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.DataProtection;
using UiPath.IdentityServer.Application.ExtensionMethods;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Application.Validators.SettingValidator;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.Resources.Server;

namespace UiPath.IdentityServer.Application.Services
{
    public class SettingService : ISettingService
    {
        /// <summary>
        /// The two validators split the work: the array validator sees the whole batch before any
        /// value is changed, and the single validator sees each setting after PrepareValueAsync.
        /// </summary>
        private readonly ApplicationDbContext _dbContext;
        private readonly IUiPathDataProtectionProvider _dataProtectorProvider;
        private readonly ISettingValidator<Setting> _settingValidator;
        private readonly ISettingValidator<Setting[]> _settingsValidator;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IPartitionService _partitionService;
        private readonly ILogger<SettingService> _logger;

        public SettingService(
            ApplicationDbContext dbContext,
            IUiPathDataProtectionProvider dataProtectorProvider,
            ISettingValidator<Setting> settingValidator,
            ISettingValidator<Setting[]> settingsValidator,
            IHttpContextAccessor httpContextAccessor,
            IPartitionService partitionService,
            ILogger<SettingService> logger)
        {
            _dbContext = dbContext;
            _dataProtectorProvider = dataProtectorProvider;
            _settingValidator = settingValidator;
            _settingsValidator = settingsValidator;
            _httpContextAccessor = httpContextAccessor;
            _partitionService = partitionService;
            _logger = logger;
        }

        /// <summary>
        /// Unlike the other lookups this one tracks the entity and loads its Partition, so the
        /// result can be edited or passed to DeleteAsync and then saved.
        /// </summary>
        public async Task<Setting> GetAsync(long settingId)
        {
            return await _dbContext.Settings
                .Include(col => col.Partition)
                .FirstOrDefaultAsync(st => st.Id == settingId, cancellationToken: CancellationTokenProvider.Current);
        }

        public async Task<Setting> GetAsync(string settingKey, int partitionId)
        {
            return await _dbContext.Settings
                .AsNoTracking()
                .FirstOrDefaultAsync(dbsetting => dbsetting.Key == settingKey && dbsetting.PartitionId == partitionId,
                    cancellationToken: CancellationTokenProvider.Current);
        }

        /// <summary>
        /// A null userId matches rows whose UserId is null, and the partition is not part of the
        /// filter.
        /// </summary>
        public async Task<Setting> GetSettingByUserAsync(string settingKey, Guid? userId = null)
        {
            return await _dbContext.Settings
                .AsNoTracking()
                .FirstOrDefaultAsync(dbsetting => dbsetting.Key == settingKey && dbsetting.UserId == userId,
                    cancellationToken: CancellationTokenProvider.Current);
        }

        /// <summary>
        /// Returns the partition's own value if a row exists, otherwise the host partition's value,
        /// otherwise null.
        /// </summary>
        public async Task<string> GetPartitionSpecificOrDefaultSettingAsync(string settingKey, int partitionId)
        {
            _logger.LogDebug("Getting [{settingKey}] for partitionId {partitionId}", settingKey, partitionId);
            var setting = await GetAsync(settingKey, partitionId);
            if (setting is null)
            {
                _logger.LogDebug("Using host fallback for [{settingKey}] and partitionId {partitionId}", settingKey, partitionId);
                setting = await GetHostSettingAsync(settingKey);
            }

            return setting?.Value;
        }

        /// <summary>
        /// A missing setting or an unparsable value yields false; for example "True" gives true,
        /// while "yes" or null give false.
        /// </summary>
        public async Task<bool> GetBoolKeyValuePartitionSpecificOrDefaultAsync(string settingKey, int partitionId)
        {
            return bool.TryParse(await GetPartitionSpecificOrDefaultSettingAsync(settingKey, partitionId), out var settingValue) && settingValue;
        }

        /// <summary>
        /// Resolves the partition's numeric id from its global id first and throws if it is
        /// unknown; empty or null keys short-circuit before any query.
        /// </summary>
        public async Task<IEnumerable<Setting>> GetBulkAsync(IEnumerable<string> settingKeys, Guid partitionGlobalId, Guid? userId = null)
        {
            if (settingKeys.IsNullOrEmpty())
            {
                return Array.Empty<Setting>();
            }

            var partition = await _partitionService.GetAsync(partitionGlobalId);
            if (partition is null)
            {
                throw new ArgumentException($"Cannot find partition: {partitionGlobalId}");
            }

            return await GetBulkInternalAsync(settingKeys, partition.Id, userId);
        }

        /// <summary>
        /// Only partition-level rows (UserId null) are read, and a second query runs only for keys
        /// the partition lacks. For example, keys A, B and C with only A stored in the partition
        /// return A from the partition plus whichever of B and C the host partition has.
        /// </summary>
        public async Task<IEnumerable<Setting>> GetBulkPartitionSpecificOrDefaultSettingsAsync(IEnumerable<string> settingKeys, int partitionId)
        {
            if (settingKeys.IsNullOrEmpty())
            {
                return Array.Empty<Setting>();
            }

            var partitionSpecificSettings = await GetBulkInternalAsync(settingKeys, partitionId);

            var missingSettingKeys = settingKeys.Except(partitionSpecificSettings.Select(s => s.Key)).ToList();
            if (missingSettingKeys.IsNullOrEmpty())
            {
                return partitionSpecificSettings;
            }

            var hostSettings = await GetBulkInternalAsync(missingSettingKeys, (await _partitionService.GetHostPartitionAsync()).Id);

            return partitionSpecificSettings.Concat(hostSettings).ToList();
        }

        /// <summary>
        /// Order matters: keys are translated before validation so validators see the local names,
        /// and values are encrypted before the per-setting validator runs.
        /// </summary>
        public async Task<IEnumerable<Setting>> CreateOrUpdateSettingsAsync(IEnumerable<Setting> settings, Guid partitionGlobalId, Guid? userId = null)
        {
            if (settings.IsNullOrEmpty())
            {
                return (Array.Empty<Setting>());
            }

            // A userId that names no user is rejected before anything is read or written.
            if (userId != null)
            {
                var user = await _dbContext.Users.FindAsync(new object[] { userId.Value }, cancellationToken: CancellationTokenProvider.Current);

                if (user is null)
                {
                    throw new ArgumentException(Resource.UserNotFound);
                }
            }

            settings = FilterAndTranslateOrchestratorSettings(settings);

            await _settingsValidator.ValidateAsync(settings.ToArray());
            var partitionId = await ResolvePartitionIdAsync(partitionGlobalId);
            var dbSettings = await GetBulkInternalAsync(settings.Select(s => s.Key), partitionId, userId);
            // Keys are unique here as long as the table holds one row per key, partition and user,
            // since the query filters on all three.
            var dbSettingsDictionary = dbSettings.ToDictionary(s => s.Key, v => v);

            var settingsToUpdate = new List<Setting>();
            foreach (var setting in settings)
            {
                // A sensitive setting sent without a value is skipped, so the stored value stays
                // as it is.
                if (setting.IsSensitiveSetting() && !setting.HasValue())
                {
                    continue;
                }

                await PrepareValueAsync(setting, partitionId);

                await _settingValidator.ValidateAsync(setting);

                // An existing row is tracked from GetBulkInternalAsync, so copying the value is
                // enough to mark it modified; a new setting is bound to the resolved partition and
                // user instead.
                if (dbSettingsDictionary.TryGetValue(setting.Key, out var dbSetting))
                {
                    dbSetting.Value = setting.Value;
                    settingsToUpdate.Add(dbSetting);
                }
                else
                {
                    setting.PartitionId = partitionId;
                    setting.UserId = userId;
                    settingsToUpdate.Add(setting);
                }
            }

            if (settingsToUpdate.Count > 0)
            {
                // EF Core's UpdateRange marks tracked rows as modified and entities with an unset
                // generated key as added, so one call handles both updates and inserts.
                _dbContext.UpdateRange(settingsToUpdate);
            }

            // SaveChangesAsync runs even when nothing changed; the returned list holds the saved
            // entities, with sensitive values in their protected form.
            await _dbContext.SaveChangesAsync(CancellationTokenProvider.Current);
            return settingsToUpdate;
        }

        public async Task<bool> DeleteAsync(Setting setting)
        {
            if (setting is null)
            {
                return false;
            }

            _dbContext.Settings.Remove(setting);

            // True when at least one row was affected.
            return await _dbContext.SaveChangesAsync(CancellationTokenProvider.Current) != 0;
        }

        /// <summary>
        /// Falls back from the user's own setting to the user's master partition and then to the
        /// host partition, returning null if none has the key.
        /// </summary>
        public async Task<Setting> GetEffectiveUserSettingAsync(string settingKey, Guid? userId = null)
        {
            var setting = await GetSettingByUserAsync(settingKey, userId);
            if (setting != null)
            {
                return setting;
            }

            // The user is loaded only when no user-level row exists, and an unknown user throws
            // rather than falling back.
            var user = await _dbContext.Users.FindAsync(new object[] { userId }, cancellationToken: CancellationTokenProvider.Current);
            if (user is null)
            {
                throw new ArgumentException(Resource.UserNotFound);
            }

            setting = await GetAsync(settingKey, user.MasterPartitionId);
            if (setting != null)
            {
                return setting;
            }

            var hostPartition = await _partitionService.GetHostPartitionAsync();
            return await GetAsync(settingKey, hostPartition.Id);
        }

        /// <summary>
        /// Results are tracked on purpose, because CreateOrUpdateSettingsAsync edits them in place;
        /// the key list becomes an IN filter in the query.
        /// </summary>
        private async Task<IEnumerable<Setting>> GetBulkInternalAsync(IEnumerable<string> settingKeys, int partitionId, Guid? userId = null)
        {
            return await _dbContext.Settings
                .Where(dbsetting => settingKeys.Contains(dbsetting.Key) && dbsetting.PartitionId == partitionId && dbsetting.UserId == userId)
                .ToListAsync(cancellationToken: CancellationTokenProvider.Current);
        }

        private async Task<Setting> GetHostSettingAsync(string settingKey)
        {
            var hostPartition = await _partitionService.GetHostPartitionAsync();

            return await _dbContext.Settings
                .AsNoTracking()
                .FirstOrDefaultAsync(setting => setting.Key == settingKey && setting.PartitionId == hostPartition.Id,
                    cancellationToken: CancellationTokenProvider.Current);
        }

        /// <summary>
        /// Mutates the setting's Value: sensitive keys with a non-empty value are protected with a
        /// protector created for the partition, so reading them back needs the same partition.
        /// </summary>
        private async Task PrepareValueAsync(Setting setting, int partitionId)
        {
            if (SettingsCollections.SensitiveSettings.Contains(setting.Key) && !string.IsNullOrEmpty(setting.Value))
            {
                var dataProtector = await _dataProtectorProvider.CreateProtectorAsync(partitionId);
                setting.Value = dataProtector.Protect(setting.Value);
            }
            else if (setting.Key.Equals("Auth.Password.PasswordComplexity", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    // Round-tripping through PasswordComplexitySetting stores a normalized
                    // serialized form; null or malformed JSON ends in the catch.
                    setting.Value = JsonConvert.DeserializeObject<PasswordComplexitySetting>(setting.Value).Serialize();
                }
                catch
                {
                    // Any failure is reported as an ArgumentException that echoes the submitted
                    // value.
                    throw new ArgumentException("The PasswordComplexity setting: " + setting.Value + " is not valid.");
                }
            }
        }

        private IEnumerable<Setting> FilterAndTranslateOrchestratorSettings(IEnumerable<Setting> settings)
        {
            // Translation applies only when the current request's principal carries a scope claim
            // equal to SettingsProvider; without an HttpContext the settings pass through
            // unchanged.
            var claim = _httpContextAccessor.HttpContext?.User.Claims.FirstOrDefault(claim => claim.Type == "scope" &&
                                                                                              claim.Value == "SettingsProvider");
            if (claim is null)
            {
                return settings;
            }

            var result = new List<Setting>();

            foreach (var setting in settings)
            {
                // Settings whose key has no mapping are dropped, and mapped ones are renamed in
                // place, so the caller's Setting objects are changed too.
                if (SettingsCollections.OrchestratorToIdentityServerSettingNamesMapping.TryGetValue(setting.Key, out var identityServerSettingName))
                {
                    setting.Key = identityServerSettingName;
                    result.Add(setting);
                }
            }

            return result;
        }

        /// <summary>
        /// Throws ArgumentException with the formatted resource message when the global id matches
        /// no partition.
        /// </summary>
        private async Task<int> ResolvePartitionIdAsync(Guid partitionGlobalId)
        {
            var partition = await _partitionService.GetAsync(partitionGlobalId);
            if (partition is null)
            {
                throw new ArgumentException(string.Format(Resource.CannotFindPartition, partitionGlobalId));
            }

            return partition.Id;
        }
    }
}
