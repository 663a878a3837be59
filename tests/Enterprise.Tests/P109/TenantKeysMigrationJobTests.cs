using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Abp.Configuration;
using Abp.Dependency;
using Castle.MicroKernel.Registration;
using Enterprise.Tests.P358;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Core.DataProtection;
using UiPath.Orchestrator.Core.DataProtection.Interfaces;
using UiPath.Orchestrator.Core.FeatureFlags;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Model.Encryption;
using UiPath.Orchestrator.Core.Settings;
using UiPath.Orchestrator.DataProtection.AzureKeyVault;
using UiPath.Orchestrator.DataProtection.AzureKeyVault.Common;
using UiPath.Scheduler.Core.BackgroundTasks;
using Xunit;

namespace Enterprise.Tests.P109;

public sealed class TenantKeysMigrationJobTests
{
    private const string Vault = "https://vault.example/";

    /// <summary>
    /// The vault's keys by identifier (random 32-byte keys).
    /// </summary>
    private sealed class VaultKeys : IKeyProvider
    {
        public Dictionary<string, byte[]> Keys { get; } = new();

        public Task<byte[]> GetEncryptionKeyAsync(string encryptionKeyIdentifier = null, CancellationToken cancellationToken = default)
            => Keys.TryGetValue(encryptionKeyIdentifier, out var key) ? Task.FromResult(key) : throw new KeyNotFoundException(encryptionKeyIdentifier);

        public Task<string> GenerateAndStoreEncryptionKeyAsync(int partitionId, CancellationToken cancellationToken = default) => throw new NotSupportedException();

        public string Add(string identifier)
        {
            Keys[identifier] = RandomNumberGenerator.GetBytes(32);
            return identifier;
        }
    }

    private sealed class Features : IUiFeatureChecker
    {
        public Task<bool> IsApplicationFeatureEnabledAsync(string featureName) => Task.FromResult(featureName == "EncryptionKeyPerTenant.Migration.Enabled");

        public Task<bool> IsEnabledAsync(string featureName) => throw new NotSupportedException();

        public Task<int> GetApplicationFeatureValueAsync(string featureName) => throw new NotSupportedException();
    }

    private sealed class NoConnectionSettings : IDbConnectionSettingsProvider
    {
        public IDisposable ApplyDbConnectionSettingsScope(DbConnectionSettings settings) => throw new InvalidOperationException("the lock timeout is not switched on");
    }

    [Fact]
    public async Task Job_moves_each_tenants_vault_key_into_the_database_under_the_host_key_and_then_switches_its_schedule_off()
    {
        var vault = new VaultKeys();
        var settings = new MemoryRepository<Setting>();
        var keys = new MemoryRepository<UiEncryptionKey, Guid>();
        var hostKeyId = vault.Add(Vault + "keys/Host-EncryptionKey-00000000-0000-0000-0000-000000000001");
        var guids = new[] { Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid() };
        settings.Insert(new Setting(null, null, "MultiTenancy.EncryptionKeyIdentifier", hostKeyId));
        settings.Insert(new Setting(1, null, "MultiTenancy.EncryptionKeyIdentifier", vault.Add($"{Vault}keys/T1-EncryptionKey-{guids[0]}")));
        settings.Insert(new Setting(2, null, "MultiTenancy.EncryptionKeyIdentifier", vault.Add($"Tenant2-EncryptionKey-{guids[1]}")));
        // A key the vault no longer has stays behind, and the job tries it again on its next run.
        settings.Insert(new Setting(3, null, "MultiTenancy.EncryptionKeyIdentifier", $"{Vault}keys/T3-EncryptionKey-{guids[2]}"));
        settings.Insert(new Setting(4, null, "MultiTenancy.EncryptionKeyIdentifier", guids[2].ToString()));

        using var host = new CoreTestHost(ioc => ioc.IocContainer.Register(
            Component.For<IKeyProvider>().Instance(vault),
            Component.For<IUiFeatureChecker>().Instance(new Features()),
            Component.For<IUiPathRepository<Setting>>().Instance(settings),
            Component.For<IUiPathRepository<UiEncryptionKey, Guid>>().Instance(keys),
            Component.For<IDbConnectionSettingsProvider>().Instance(new NoConnectionSettings()),
            Component.For<IOptions<AzureKeyVaultOptions>>().Instance(Options.Create(new AzureKeyVaultOptions { AzureKeyVaultVaultAddress = Vault })),
            Component.For<IOptions<BackgroundTaskConfigOptions>>().Instance(Options.Create(new BackgroundTaskConfigOptions())),
            Component.For<IOptions<EncryptionOptions>>().Instance(Options.Create(new EncryptionOptions { DatabaseStorageEnabled = true })),
            Component.For<IOptions<EncryptionKeysMigrationOptions>>().Instance(Options.Create(new EncryptionKeysMigrationOptions { ReadBatchSize = 10, UpdateBatchSize = 2, AKVThrottleLimit = 0 })),
            Component.For<AkvTenantEncKeysMigrationJob>().LifestyleTransient()));

        var job = host.Resolve<AkvTenantEncKeysMigrationJob>();
        var result = await job.ExecuteAsync(new AkvMigrationJobArgs(), null);

        Assert.False(result.ShouldDisableSchedule);
        Assert.Equal(new[] { guids[0], guids[1] }, keys.Rows.Select(k => k.Id).OrderBy(g => Array.IndexOf(guids, g)));
        foreach (var key in keys.Rows)
        {
            var setting = settings.Rows.Single(s => s.TenantId == key.TenantId);
            Assert.Equal(key.Id.ToString(), setting.Value);
            var tenantKey = Convert.FromBase64String(Aes256Encryptor.Unprotect(key.KeyData, vault.Keys[hostKeyId]));
            Assert.Equal(vault.Keys[key.KeyId], tenantKey);
        }

        Assert.StartsWith(Vault, settings.Rows.Single(s => s.TenantId == 3).Value);

        // Once the missing key is back in the vault, the next run moves it and the job is done.
        vault.Add(settings.Rows.Single(s => s.TenantId == 3).Value);
        result = await job.ExecuteAsync(new AkvMigrationJobArgs(), null);

        Assert.True(result.ShouldDisableSchedule);
        Assert.Equal(3, keys.Rows.Count);
        Assert.Equal(guids[2].ToString(), settings.Rows.Single(s => s.TenantId == 4).Value);
    }
}
