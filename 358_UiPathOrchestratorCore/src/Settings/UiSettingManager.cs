/*
 * Reads and writes settings at application, tenant and user scope on top of the ABP setting
 * manager, and adds batch and cross-tenant lookups. Writes go through a shared insert-or-update
 * helper against the setting store. Each write or reset then evicts the cache entry for its own
 * scope, so the next read reloads from storage. Reads use the base manager's hierarchy, one given
 * tenant's values, or the UI setting store for per-tenant and per-user listings. Some application
 * settings are mirrored under a second name taken from a fixed map, so that tenant values can
 * override them.
 */
namespace UiPath.Orchestrator.Core.Settings
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using UiPath.Orchestrator.Core.Exceptions;
    using UiPath.Orchestrator.Core.Services.Settings;
    using Abp;
    using Abp.Configuration;
    using Abp.Configuration.Startup;
    using Abp.Extensions;
    using Abp.MultiTenancy;
    using Abp.Runtime.Caching;
    using Castle.Core.Logging;
    using Microsoft.Extensions.Options;
    using UiPath.Orchestrator.Configuration;

    public class UiSettingManager : SettingManager, IUiSettingManager
    {
        private readonly ISettingDefinitionManager _settingDefinitionManager;
        private readonly IUiSettingStore _uiSettingStore;
        /// <summary>
        /// Caches are keyed per scope: application entries under the fixed key
        /// "ApplicationSettings", tenants by id, and users by their identifier string. Each write
        /// or reset below removes only the entry for its own scope.
        /// </summary>
        private readonly ITypedCache<string, Dictionary<string, SettingInfo>> _applicationSettingCache;
        private readonly ITypedCache<int, Dictionary<string, SettingInfo>> _tenantSettingCache;
        private readonly ITypedCache<string, Dictionary<string, SettingInfo>> _userSettingCache;
        private readonly ILogger _logger;

        public UiSettingManager(
            ISettingDefinitionManager settingDefinitionManager,
            IUiSettingStore uiSettingStore,
            ICacheManager cacheManager,
            ILogger logger,
            IMultiTenancyConfig multiTenancyConfig,
            ITenantStore tenantStore,
            ISettingEncryptionService settingEncryptionService,
            Abp.Domain.Uow.IUnitOfWorkManager unitOfWorkManager)
            : base(settingDefinitionManager, cacheManager, multiTenancyConfig, tenantStore, settingEncryptionService, unitOfWorkManager)
        {
            // The manager starts with an empty session and the default configuration-backed store.
            // Both are assigned properties, so a later assignment changes where
            // InsertOrUpdateSettingValueAsync and the reset methods read and write.
            AbpSession = Abp.Runtime.Session.NullAbpSession.Instance;
            SettingStore = DefaultConfigSettingStore.Instance;
            _logger = logger;
            _settingDefinitionManager = settingDefinitionManager;
            _uiSettingStore = uiSettingStore;
            _applicationSettingCache = cacheManager.GetApplicationSettingsCache();
            _tenantSettingCache = cacheManager.GetTenantSettingsCache();
            _userSettingCache = cacheManager.GetUserSettingsCache();
        }

        [Abp.Domain.Uow.UnitOfWork]
        public async Task ChangeSettingForApplicationAsync(string name, string value)
        {
            // Application scope is the row with neither tenant nor user. Evicting after the write
            // means any reload that follows sees the new value; evicting first would let a read
            // between the two steps cache the old one.
            await InsertOrUpdateSettingValueAsync(name, value, null, null);
            await _applicationSettingCache.RemoveAsync("ApplicationSettings");
        }

        [Abp.Domain.Uow.UnitOfWork]
        public async Task ChangeSettingForTenantAsync(int tenantId, string name, string value)
        {
            await InsertOrUpdateSettingValueAsync(name, value, tenantId, null);
            await _tenantSettingCache.RemoveAsync(tenantId);
        }

        public async Task ChangeSettingForUserAsync(UserIdentifier user, string name, string value)
        {
            // The user row also carries the user's tenant. The cache key is built from the same
            // identifier string that ResetSettingValueForUserAsync builds.
            await InsertOrUpdateSettingValueAsync(name, value, user.TenantId, user.UserId);
            await _userSettingCache.RemoveAsync(user.ToUserIdentifierString());
        }

        public Task<IReadOnlyDictionary<int, string>> GetSettingPerTenantAsync(string settingName)
        {
            // Delegates to the store, which gathers values by running one query inside each tenant
            // switcher it obtains.
            return _uiSettingStore.GetSettingPerTenantAsync(settingName);
        }

        public Task<IReadOnlyDictionary<UserIdentifier, string>> GetSettingPerUserAsync(string settingName)
        {
            return _uiSettingStore.GetSettingPerUserAsync(settingName);
        }

        public async Task<IEnumerable<ISettingValue>> GetSettingsApplicationAndTenantAsync(IEnumerable<string> settingsCollection, int? otherTenantId)
        {
            IEnumerable<ISettingValue> settings;
            // When another tenant is given, the list is built explicitly: application values for
            // the requested names, plus copies renamed through the tenant-and-application map,
            // each then replaced by that tenant's value of the same name.
            if (otherTenantId != null)
            {
                settings = (await GetAllSettingValuesAsync(SettingScopes.Application))
                .Where(s => settingsCollection.Contains(s.Name));
                // Example: if the map sends "X" to "Y" and "X" is requested with value "1", an
                // extra entry "Y"="1" is added. A name that was not requested is never mirrored,
                // because the conversion runs on the already filtered list.
                settings = settings.Concat(ConvertAndFilterApplicationSettings(settings));

                // Tenant values that are blank and whose names are map keys are dropped, so for
                // those names a blank tenant value does not hide the application value. All other
                // tenant values are kept, blank or not.
                var tenantSettings = (await GetAllSettingValuesForTenantAsync(otherTenantId.Value))
                .Where(s => !string.IsNullOrWhiteSpace(s?.Value) || !SettingsCollections.TenantAndApplicationSettings.ContainsKey(s?.Name));

                // Only entries already in the list can be overridden, and names that exist only at
                // tenant level are not added. The query is deferred, so tenantSettings is scanned
                // once per entry when the caller enumerates.
                settings = settings.Select(setting =>
                    {
                        var currentTenantSetting = tenantSettings.FirstOrDefault(tenantSetting => tenantSetting.Name == setting.Name);
                        return currentTenantSetting ?? setting;
                    });
            }
            else
            {
                // With no other tenant, the base manager merges application and tenant scope for
                // its own session context.
                settings = (await GetAllSettingValuesAsync(SettingScopes.Application | SettingScopes.Tenant))
                .Where(s => settingsCollection.Contains(s.Name));
            }

            return settings;
        }

        public string GetSettingValue(string name, int? tenantId, bool fallbackToDefault = true)
        {
            // Looks up the value for one explicit tenant. Unlike the async overload, this path
            // does not validate the setting name first.
            if (tenantId != null)
            {
                var tenantValue = GetAllSettingValuesForTenant(tenantId.Value).FirstOrDefault(s => s.Name == name);
                if (tenantValue != null)
                {
                    return tenantValue.Value;
                }

                // With fallback off, a name the tenant has not set yields null instead of the
                // hierarchy value.
                if (!fallbackToDefault)
                {
                    return null;
                }
            }

            // Reached with no tenant, or with a missing tenant value and fallback on. The base
            // manager then resolves the value from its own scopes and defaults.
            return GetSettingValue(name);
        }

        public async Task<string> GetSettingValueAsync(string name, int? tenantId, bool fallbackToDefault = true)
        {
            // Unknown names fail here with NotFoundException before any store access.
            ValidateSettingDefinition(name);

            if (tenantId != null)
            {
                // The fallback flag is passed through to the base tenant lookup.
                return await GetSettingValueForTenantAsync(name, tenantId.Value, fallbackToDefault);
            }

            return await GetSettingValueAsync(name);
        }

        public async Task<T> GetSettingValueAsync<T>(string name, int? tenantId)
            where T : struct
        {
            // Fallback is on here, so a missing tenant value is resolved further before
            // conversion.
            var value = await GetSettingValueAsync(name, tenantId);
            try
            {
                // Converts the string with the ABP To<T> extension. On failure, the setting name,
                // tenant and raw value are logged, and the bare throw rethrows the original
                // exception with its stack intact.
                return value.To<T>();
            }
            catch (Exception ex)
            {
                _logger.Error($"Setting '{name}' for tenant id '{tenantId}' has an invalid value '{value}'.", ex);
                throw;
            }
        }

        /// <summary>
        /// The semantic is different from other GetSettingValueForX methods - here defaults are returned for missing user settings.
        /// </summary>
        public async Task<IDictionary<long, string>> GetSettingValuesForUsersAsync(string name, int? tenantId, ICollection<long> userIds, bool fallbackToDefault = true)
        {
            // Starts empty, so for a setting without user scope every requested id receives the
            // default below.
            IDictionary<long, string> settingValues = new Dictionary<long, string>();
            // Uses the definition manager directly, so an unknown name surfaces the framework's
            // exception rather than the NotFoundException from ValidateSettingDefinition.
            var settingDefinition = _settingDefinitionManager.GetSettingDefinition(name);

            if (settingDefinition.Scopes.HasFlag(SettingScopes.User))
            {
                settingValues = await _uiSettingStore.GetSettingValuesForUsersAsync(name, tenantId, userIds);
                // A matching count means every id was found and no default lookup is needed.
                // Duplicate ids in userIds make the counts differ, and execution continues to the
                // fill loop instead.
                if (settingValues.Count == userIds.Count)
                {
                    return settingValues;
                }
            }

            string defaultValue = null;
            if (fallbackToDefault)
            {
                defaultValue = settingDefinition.DefaultValue;
                if (tenantId != null)
                {
                    // A tenant-resolved value, which may itself fall back, replaces the definition
                    // default. Only a null result keeps the definition default.
                    defaultValue = await GetSettingValueAsync(name, tenantId, true) ?? defaultValue;
                }
            }

            // Fills only the ids the store missed, adding them to the dictionary the store
            // returned. Example: for ids 1, 2 and 3 with the store returning {1: "a"} and tenant
            // value "t", the result is {1: "a", 2: "t", 3: "t"}. With fallback off, ids 2 and 3
            // map to null.
            foreach (var userId in userIds)
            {
                if (!settingValues.ContainsKey(userId))
                {
                    settingValues[userId] = defaultValue;
                }
            }

            return settingValues;
        }

        public SettingDefinition ValidateSettingDefinition(string name)
        {
            try
            {
                return _settingDefinitionManager.GetSettingDefinition(name);
            }
            catch (AbpException ex)
            {
                // Translates the framework's missing-definition exception into the application's
                // not-found error, keeping the original as the inner exception.
                throw new NotFoundException(Resources.Enums.ErrorCode.SettingDefinitionDoesNotExist, LocalizableMessage.Create("EntityDoesNotExist", name), ex);
            }
        }

        public async Task ResetSettingValueForApplicationAsync(string name)
        {
            // A reset deletes the stored row, so reads fall back to the next scope or the default.
            // When no row exists, nothing is deleted or evicted.
            var oldSetting = await SettingStore.GetSettingOrNullAsync(null, null, name);
            if (oldSetting != null)
            {
                await SettingStore.DeleteAsync(oldSetting);
                await _applicationSettingCache.RemoveAsync("ApplicationSettings");
            }
        }

        public async Task ResetSettingValueForTenantAsync(string name, int tenantId)
        {
            // Deletes only the row for this tenant with no user; application and user rows are
            // untouched.
            var oldSetting = await SettingStore.GetSettingOrNullAsync(tenantId, null, name);
            if (oldSetting != null)
            {
                await SettingStore.DeleteAsync(oldSetting);
                await _tenantSettingCache.RemoveAsync(tenantId);
            }
        }

        public async Task ResetSettingValueForUserAsync(string name, int? tenantId, long userId)
        {
            var oldSetting = await SettingStore.GetSettingOrNullAsync(tenantId, userId, name);
            if (oldSetting != null)
            {
                await SettingStore.DeleteAsync(oldSetting);
                // Builds the same identifier string that ChangeSettingForUserAsync evicts, so
                // writes and resets target one cache entry.
                await _userSettingCache.RemoveAsync(new UserIdentifier(tenantId, userId).ToUserIdentifierString());
            }
        }

        /// <summary>
        /// Returns the row that now holds the value. If a create loses a race to a concurrent
        /// insert, it raises UniquenessViolationException; the winning row is then re-read and
        /// updated like an existing one.
        /// </summary>
        private async Task<SettingInfo> InsertOrUpdateSettingValueAsync(string name, string value, int? tenantId, long? userId)
        {
            var settingValue = await SettingStore.GetSettingOrNullAsync(tenantId, userId, name);
            if (settingValue == null)
            {
                settingValue = new SettingInfo
                {
                    TenantId = tenantId,
                    UserId = userId,
                    Name = name,
                    Value = value
                };

                try
                {
                    await SettingStore.CreateAsync(settingValue);
                    return settingValue;
                }
                catch (UniquenessViolationException)
                {
                    settingValue = await SettingStore.GetSettingOrNullAsync(tenantId, userId, name);
                }
            }

            // Writes only when the value differs, so setting the same value again causes no
            // update.
            if (settingValue.Value != value)
            {
                settingValue.Value = value;
                await SettingStore.UpdateAsync(settingValue);
            }

            return settingValue;
        }

        /// <summary>
        /// Minimal value holder for the renamed copies of application settings.
        /// </summary>
        private class SettingValue : ISettingValue
        {
            public string Name { get; set; }

            public string Value { get; set; }
        }

        /// <summary>
        /// Keeps only settings whose names are map keys and yields lazy copies under the mapped
        /// name with the same value. The input settings are not modified.
        /// </summary>
        internal static IEnumerable<ISettingValue> ConvertAndFilterApplicationSettings(IEnumerable<ISettingValue> applicationSettings) =>
            applicationSettings
            .Where(s => SettingsCollections.TenantAndApplicationSettings.ContainsKey(s.Name))
            .Select(s => new SettingValue
            {
                Name = SettingsCollections.TenantAndApplicationSettings[s.Name],
                Value = s.Value
            });
    }
}
