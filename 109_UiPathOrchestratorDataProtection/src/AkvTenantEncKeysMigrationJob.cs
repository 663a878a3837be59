/*
 * Moves per-tenant encryption keys from the key provider into database rows that are wrapped with
 * the host key. Tenant settings named MultiTenancy.EncryptionKeyIdentifier whose value starts with
 * one of two prefixes are read in pages. Each key is fetched, protected with the host key, and
 * given an Id parsed from its identifier. For each update batch, the setting value is then
 * rewritten to that Id and the key row is inserted, inside the batch's own transaction.
 * IsMigrationFinishedAsync reports done once no setting matches either prefix, and feature flags
 * both gate the run and can stop it between pages.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Abp.Configuration;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Runtime.Session;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Core.BackgroundJobs.System;
using UiPath.Orchestrator.Core.DataProtection;
using UiPath.Orchestrator.Core.DataProtection.Interfaces;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.Extensions.Queryable;
using UiPath.Orchestrator.Core.FeatureFlags;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Orchestrator.Core.Interfaces.Model;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Model.Encryption;
using UiPath.Orchestrator.Core.Providers;
using UiPath.Orchestrator.Core.Settings;
using UiPath.Orchestrator.DataProtection.AzureKeyVault.Common;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Orchestrator.DataProtection.AzureKeyVault;



/// <summary>
/// Instances are transient, so the cached host key in _hostEncKey lives only as long as one job
/// instance.
/// </summary>
[BackgroundTaskHandler(nameof(AkvTenantEncKeysMigrationJob))]
public class AkvTenantEncKeysMigrationJob : BaseMigrationJob<AkvMigrationJobArgs>, ITransientDependency
{
    /// <summary>
    /// Identifier settings that still point at the key provider start with either the vault address
    /// or "Tenant". A migrated setting holds a GUID string instead.
    /// </summary>
    private readonly string[] _tenantEncKeySettingPrefixes;
    private readonly int _readBatchSize;
    private readonly int _updateBatchSize;
    /// <summary>
    /// A time budget in milliseconds that is spread evenly across one update batch to pace calls to
    /// the key provider.
    /// </summary>
    private readonly int _akvThrottleLimit;
    private readonly IKeyProvider _keyProvider;
    private readonly IUiFeatureChecker _featureChecker;
    private readonly IUiPathRepository<UiEncryptionKey, Guid> _encryptionKeyRepository;
    private readonly IUiPathRepository<Setting> _settingRepository;
    private readonly IDbConnectionSettingsProvider _dbConnectionSettingsProvider;
    private readonly BackgroundTaskConfigOptions _backgroundTaskConfigOptions; 
    private readonly EncryptionOptions _encryptionOptions;

    /// <summary>
    /// Filled on first use by GetHostEncryptionKeyAsync and reused for every tenant key this
    /// instance migrates.
    /// </summary>
    private byte[] _hostEncKey = null;

    public AkvTenantEncKeysMigrationJob(
        IKeyProvider keyProvider,
        IUiFeatureChecker featureChecker,
        IOptions<AzureKeyVaultOptions> azureKeyVaultOptions,
        IUiPathRepository<UiEncryptionKey, Guid> encryptionKeyRepository,
        IUiPathRepository<Setting> settingRepository,
        IDbConnectionSettingsProvider dbConnectionSettingsProvider,
        IOptions<BackgroundTaskConfigOptions> backgroundTaskConfigOptions,
        IOptions<EncryptionOptions> encryptionOptions,
        IOptions<EncryptionKeysMigrationOptions> encryptionKeysMigrationOptions)
    {
        _keyProvider = keyProvider;
        _featureChecker = featureChecker;
        _encryptionKeyRepository = encryptionKeyRepository;
        _settingRepository = settingRepository;
        _dbConnectionSettingsProvider = dbConnectionSettingsProvider;
        _backgroundTaskConfigOptions = backgroundTaskConfigOptions.Value;
        _encryptionOptions = encryptionOptions.Value;
        _updateBatchSize = encryptionKeysMigrationOptions.Value.UpdateBatchSize;
        _readBatchSize = encryptionKeysMigrationOptions.Value.ReadBatchSize;
        _akvThrottleLimit = encryptionKeysMigrationOptions.Value.AKVThrottleLimit;

        // The trailing slash is trimmed so the prefix match behaves the same whether the address
        // was configured with or without one.
        _tenantEncKeySettingPrefixes = new[]
        {
            azureKeyVaultOptions.Value.AzureKeyVaultVaultAddress.TrimEnd('/'),
            "Tenant"
        };
    }

    [UnitOfWork]
    protected override async Task<bool> IsMigrationFinishedAsync()
    {
        // Tenant filters are disabled so this host-level query sees settings from all tenants.
        using var uow = UnitOfWorkManager.Current.DisableTenantFilters();
        foreach (var sittingPrefix in _tenantEncKeySettingPrefixes)
        {
            // Taking one row with no skip is enough, because a single match under any prefix means
            // work is left.
            var settingPage = await GetSettingsMatchingPrefixAsync("MultiTenancy.EncryptionKeyIdentifier",1, null, sittingPrefix);
            if (settingPage.Count == 1)
            {
                return false;
            }
        }
        return true;
    }

    [UnitOfWork]
    protected override async Task ExecuteInternalAsync(AkvMigrationJobArgs args)
    {
        if (!await _featureChecker.IsApplicationFeatureEnabledAsync("EncryptionKeyPerTenant.Migration.Enabled"))
        {
            return;
        }

        // The migration only runs when keys are stored in the database; otherwise it logs a
        // warning and exits.
        if (!_encryptionOptions.DatabaseStorageEnabled)
        {
            Logger.Warn("Encryption Keys migration is enabled, but the storage provider is still AKV (instead of DB), migration will be skiped.");
            return;
        }

        // Suppressing the ambient transaction lets each batch's RequiresNew transaction commit on
        // its own. Earlier batches therefore persist even if a later one fails.
        using var uow = UnitOfWorkManager.Begin(System.Transactions.TransactionScopeOption.Suppress);
        using (UnitOfWorkManager.Current.DisableTenantFilters()) 
        {
            IDisposable dbConnectionSettingsScope = null;
            // The optional lock timeout and deadlock priority stay applied for the whole run and
            // are disposed after all prefixes.
            if (await _featureChecker.IsApplicationFeatureEnabledAsync("EncryptionKeyPerTenant.EnableLockTimeout"))
            {
                dbConnectionSettingsScope = _dbConnectionSettingsProvider.ApplyDbConnectionSettingsScope(new DbConnectionSettings
                {
                    LockTimeout = TimeSpan.FromMilliseconds(_backgroundTaskConfigOptions.BackgroundTaskLockTimeoutMs),
                    DeadlockPriority = _backgroundTaskConfigOptions.BackgroundTaskDeadlockPriority,
                });
            }
            foreach (var prefix in _tenantEncKeySettingPrefixes)
            {
                int encryptionKeysCount = 0;
                int skip = 0;
                // Counts how many times an empty page with skipped failures may end or restart the
                // scan of this prefix.
                int retryCount = 3;
                do
                {
                    // The flag is re-checked on every page so turning it off stops the job
                    // mid-run. In that case the method returns without completing the outer unit
                    // of work.
                    if (!await _featureChecker.IsApplicationFeatureEnabledAsync("EncryptionKeyPerTenant.Migration.Enabled"))
                    {
                        return;
                    }
                    var encKeySettingsPage = await GetSettingsMatchingPrefixAsync("MultiTenancy.EncryptionKeyIdentifier", _readBatchSize, skip, prefix);

                    encryptionKeysCount = encKeySettingsPage.Count;
                    var updatedSettings = await MigrateEncryptionKeySettingsAsync(encKeySettingsPage);
                    // Migrated settings now hold GUID strings and drop out of the prefix query, so
                    // skip only needs to advance past rows that failed. Example: a page of 100
                    // with 97 migrated grows skip by 3, and the next read starts after those 3
                    // failures.
                    skip += encryptionKeysCount - updatedSettings;

                    // An empty page with skip above zero means only failed rows remain, so the
                    // scan restarts from the first row to retry them. Starting at 3, the third
                    // such reset ends the loop, giving failed rows at most two more passes. An
                    // empty page with skip at zero ends the loop normally.
                    if (encryptionKeysCount == 0 && skip > 0)
                    {
                        //retry last page
                        encryptionKeysCount = 1; //so we won't exit loop
                        skip = 0; //reset
                        retryCount--;
                    }
                }
                while (encryptionKeysCount > 0 && retryCount > 0);

            }

            dbConnectionSettingsScope?.Dispose();
            await uow.CompleteAsync();
        }
    }

    /// <summary>
    /// Returns how many settings were in batches whose write committed. Keys or batches that fail
    /// are logged and left out of the count.
    /// </summary>
    private async Task<int> MigrateEncryptionKeySettingsAsync(IReadOnlyList<Setting> encryptionKeySettings)
    {
        int migratedKeysCount = 0;
        // The page is processed in chunks of _updateBatchSize. Each chunk is fetched key by key
        // and then written in one transaction.
        for (int offset = 0; offset < encryptionKeySettings.Count; offset += _updateBatchSize)
        {
            var encryptionKeys = new List<UiEncryptionKey>(_updateBatchSize);
            var updatedSettings = new List<Setting>(_updateBatchSize);
            var sw = Stopwatch.StartNew();
            for (int i = offset; (i < (offset + _updateBatchSize)) && (i < encryptionKeySettings.Count); i++)
            {
                try
                {
                    // The delay runs alongside the fetch and both are awaited, so each key takes
                    // at least _akvThrottleLimit / _updateBatchSize ms (integer division). For
                    // example, 1000 and 50 give 20 ms per key, so a full batch of 50 takes at
                    // least about one second.
                    var delay = Task.Delay(_akvThrottleLimit / _updateBatchSize);

                    var task = MigrateEncryptionKeyAsync(encryptionKeySettings[i]);
                    await Task.WhenAll(delay, task);
                    var keyToMigrate = task.Result;
                    // This changes the setting only in memory; it is persisted by the bulk update
                    // below.
                    encryptionKeySettings[i].Value = keyToMigrate.Id.ToString();
                    encryptionKeys.Add(keyToMigrate);
                    updatedSettings.Add(encryptionKeySettings[i]);
                }
                catch (Exception ex) when (ex is not TaskCanceledException)
                {
                    // Cancellation is excluded by the filter and propagates. Any other failure
                    // skips this key, leaving its setting unchanged so the caller counts it toward
                    // skip.
                    Logger.Error($"Could not process encryption key from akv to database for tenant with id {encryptionKeySettings[i].TenantId}. ", ex);
                    continue;
                }
            }
            try
            {
                // RequiresNew makes the setting update and key insert commit together or not at
                // all, independently of other batches.
                using (var uow = UnitOfWorkManager.Begin(System.Transactions.TransactionScopeOption.RequiresNew))
                {
                    // Only the Value column is written back for the updated settings.
                    await _settingRepository.BulkUpdateAsync(updatedSettings,
                        new BulkUpdateOperationOptions(nonAuditable: false, securityCritical: false)
                        {
                            UpdateColumns = new List<string> { nameof(Setting.Value) }
                        }
                    );

                    await _encryptionKeyRepository.BulkInsertAsync(encryptionKeys, BulkInsertOperationOptions.ExplicitValuesNonAudited);

                    await uow.CompleteAsync();

                    migratedKeysCount += updatedSettings.Count;
                    sw.Stop();
                    Logger.Info($"Migrated {updatedSettings.Count} tenant encryption keys in {(int)(sw.Elapsed.TotalSeconds)} seconds.");
                }
            }
            catch (Exception ex)
            {
                // A failed batch is logged and not counted, so the caller treats its settings as
                // failures and skips past them.
                Logger.Error($"Could not migrate batch encryption keys from akv to database. ", ex);
                continue;
            }
        }
        return migratedKeysCount;
    }

    private async Task<UiEncryptionKey> MigrateEncryptionKeyAsync(Setting encryptionKeySetting)
    {
        string encryptionKeyId = encryptionKeySetting.Value;
        int tenantId = encryptionKeySetting.TenantId.Value;

        // The identifier must contain this marker followed by a 36-character GUID. The
        // ArgumentException is caught by the caller as a per-key failure.
        var indexOfSplit = encryptionKeyId.IndexOf("-EncryptionKey-");
        if (indexOfSplit == -1)
        {
            throw new ArgumentException($"Could not parse tenant encryption key identifer for tenant id {tenantId}.");
        }

        var encryptionKey = await _keyProvider.GetEncryptionKeyAsync(encryptionKeyId, UiCancellationTokenProvider.Current);
        // 36 characters is the hyphenated GUID form. A shorter tail makes Substring throw and
        // invalid text makes Guid.Parse throw, and both surface as per-key failures. The key has
        // already been fetched by this point.
        var guidPart = encryptionKeyId.Substring(indexOfSplit + "-EncryptionKey-".Length, 36);
        var id = Guid.Parse(guidPart);

        var hostEncryptionKey = await GetHostEncryptionKeyAsync();
        // The raw tenant key is Base64-encoded and then protected with the host key, so the stored
        // row holds only the wrapped form.
        string protectedKeyData = Aes256Encryptor.Protect(Convert.ToBase64String(encryptionKey), hostEncryptionKey);

        return new UiEncryptionKey
        {
            Id = id,
            TenantId = tenantId,
            KeyId = encryptionKeyId,
            KeyData = protectedKeyData,
            CreationTime = DateTime.UtcNow,
        };
    }

    /// <summary>
    /// Filters to tenant-owned settings and orders by Id so that Skip and Take give stable pages. A
    /// null top or skip leaves that step out.
    /// </summary>
    private async Task<IReadOnlyList<Setting>> GetSettingsMatchingPrefixAsync(string settingName, int? top, int? skip, string prefix)
    {
        IQueryable<Setting> query = _settingRepository.GetAll()
            .Where(s => s.TenantId != null).Where(s => s.Name == settingName)
            .Where(s => s.Value.StartsWith(prefix))
            .OrderBy(s=>s.Id);

        if (skip != null)
            query = query.Skip(skip.Value);

        if (top != null)
            query = query.Take(top.Value);

        return await query.ToListAsync();
    }

    private async Task<byte[]> GetHostEncryptionKeyAsync()
    {
        if (_hostEncKey == null)
        {
            // The host's identifier uses the same setting name with a null TenantId.
            var hostEncKeyId = await _settingRepository.GetAll()
                .Where(s => s.TenantId == null).Where(s => s.Name == "MultiTenancy.EncryptionKeyIdentifier")
                .Select(s => s.Value).FirstOrDefaultAsync();

            _hostEncKey = await _keyProvider.GetEncryptionKeyAsync(hostEncKeyId, UiCancellationTokenProvider.Current);
        }

        return _hostEncKey;
    }

}
