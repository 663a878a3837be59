using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using UiPath.DataProtection;
using UiPath.DataProtection.AzureKeyVault;
using UiPath.DataProtection.Extensions;
using UiPath.IdentityServer.Application.Settings;
using UiPath.Platform.Logging.Abstractions;
using Xunit;

namespace Enterprise.Tests.P052
{
    public class DataProtectionTests
    {
        private static string NewKey() => Convert.ToBase64String(EncryptionService.GetEncryptionService().Key);

        [Fact]
        public void Protector_RoundTripsWithAFreshIvEachTime_AndOnlyItsKeyReadsIt()
        {
            var key = Convert.FromBase64String(NewKey());
            var protector = new UiPathDataProtector(key);

            var first = protector.Protect("smtp-secret");
            var second = protector.Protect("smtp-secret");

            Assert.NotEqual(first, second);
            Assert.Equal(32, Convert.FromBase64String(first).Length);
            Assert.Equal("smtp-secret", new UiPathDataProtector(key).Unprotect(second));
            try
            {
                Assert.NotEqual("smtp-secret", new UiPathDataProtector(Convert.FromBase64String(NewKey())).Unprotect(first));
            }
            catch (CryptographicException)
            {
            }
            Assert.Throws<ArgumentNullException>(() => protector.Unprotect(""));
        }

        [Fact]
        public async Task ConfigFileKey_IsTheOneKeyForEveryIdentifier_AndGeneratesNone()
        {
            var key = NewKey();
            var provider = new ConfigFileKeyProvider(Options.Create(new EncryptionSettings { EncryptionKey = key }));

            Assert.Equal(Convert.FromBase64String(key), await provider.GetEncryptionKeyAsync("Partition7-EncryptionKey-x"));
            Assert.Equal(Convert.FromBase64String(key), await provider.GetEncryptionKeyAsync());
            Assert.Null(await provider.GenerateAndStoreEncryptionKeyAsync(7));
        }

        [Theory]
        [InlineData(null, DataProtectionError.KeyNotFound)]
        [InlineData("not base64!", DataProtectionError.InvalidKeyFormat)]
        public void ConfigFileKey_MissingOrMalformed_FailsAtConstruction(string key, DataProtectionError error)
        {
            var ex = Assert.Throws<DataProtectionException>(() =>
                new ConfigFileKeyProvider(Options.Create(new EncryptionSettings { EncryptionKey = key })));

            Assert.Equal(error, ex.ErrorType);
        }

        [Fact]
        public async Task VaultKeys_AreGeneratedPerPartition_ReadByIdentifier_AndCached()
        {
            var vault = new InMemoryVault();
            var provider = new AzureKeyVaultKeyProvider(vault);

            var identifier = await provider.GenerateAndStoreEncryptionKeyAsync(7);

            Assert.Matches("^https://vault.test/secrets/Partition7-EncryptionKey-[0-9a-f-]{36}$", identifier);
            Assert.NotEqual(identifier, await provider.GenerateAndStoreEncryptionKeyAsync(7));
            var key = await provider.GetEncryptionKeyAsync(identifier);
            Assert.Equal(32, key.Length);
            Assert.Equal(Convert.FromBase64String(vault.Secrets[identifier]), key);
            Assert.Equal(key, await provider.GetEncryptionKeyAsync(identifier));
            Assert.Equal(1, vault.Reads);
        }

        [Fact]
        public async Task VaultKeys_MissingOrMalformed_AreKeyErrors_AndAMissIsAskedAgain()
        {
            var vault = new InMemoryVault();
            vault.Secrets["https://vault.test/secrets/bad"] = "not base64!";
            var provider = new AzureKeyVaultKeyProvider(vault);

            var missing = await Assert.ThrowsAsync<DataProtectionException>(() => provider.GetEncryptionKeyAsync("https://vault.test/secrets/none"));
            await Assert.ThrowsAsync<DataProtectionException>(() => provider.GetEncryptionKeyAsync("https://vault.test/secrets/none"));
            var malformed = await Assert.ThrowsAsync<DataProtectionException>(() => provider.GetEncryptionKeyAsync("https://vault.test/secrets/bad"));

            Assert.Equal(DataProtectionError.KeyNotFound, missing.ErrorType);
            Assert.Equal(DataProtectionError.InvalidKeyFormat, malformed.ErrorType);
            Assert.Equal(3, vault.Reads);
        }

        [Fact]
        public async Task VaultClient_WrapsAnUnreachableVault_AsRetrieveAndStoreErrors()
        {
            var settings = new EncryptionSettings { AzureKeyVaultAddress = "https://127.0.0.1:1", AzureKeyVaultClientId = Guid.NewGuid().ToString() };
            IAzureKeyVaultClient client = new AzureKeyVaultClient(Options.Create(settings), new UiPathLogger<AzureKeyVaultClient>(new Microsoft.Extensions.Logging.Abstractions.NullLoggerFactory()));

            var read = await Assert.ThrowsAsync<DataProtectionException>(() => client.GetKeyVaultSecret("https://127.0.0.1:1/secrets/key"));
            var write = await Assert.ThrowsAsync<DataProtectionException>(() => client.SetKeyVaultSecret("key", "value"));

            Assert.Equal(DataProtectionError.KeyRetrieveError, read.ErrorType);
            Assert.Equal(DataProtectionError.KeyStoreError, write.ErrorType);
        }

        [Fact]
        public void DatabaseProtection_EncryptsWithTheActiveKey_AndReadsRetiredKeysByName()
        {
            string key2021 = NewKey(), key2024 = NewKey();
            var services = new ServiceCollection();
            services.AddLogging();
            services.AddSingleton(typeof(IUiPathLogger<>), typeof(UiPathLogger<>));
            services.AddDatabaseProtection(new DatabaseProtectionSettings
            {
                ActiveEncryptionKeyName = "EncryptionKey2024",
                EncryptionKeys = new Dictionary<string, string> { ["EncryptionKey2024"] = key2024 },
                EncryptionKey2021 = key2021
            });
            using var scope = services.BuildServiceProvider().CreateScope();
            var provider = scope.ServiceProvider.GetRequiredService<IDatabaseProtectionProvider>();

            var stored2021 = provider.CreateProtectorByKey(key2021).Protect("client-secret");
            var storedNow = provider.CreateDefaultProtector().Protect("client-secret");

            Assert.Equal("EncryptionKey2024", provider.ActiveKeyName);
            Assert.Equal("client-secret", provider.CreateProtector("EncryptionKey2021").Unprotect(stored2021));
            Assert.Equal("client-secret", new UiPathDataProtector(Convert.FromBase64String(key2024)).Unprotect(storedNow));
        }

        [Fact]
        public void DatabaseProtection_WithNoActiveKeyName_EncryptsWithTheDefaultKeyFromTheKeyList()
        {
            var key2021 = NewKey();
            var provider = new DatabaseProtectionProvider(new DatabaseProtectionSettings
            {
                EncryptionKeys = new Dictionary<string, string> { ["EncryptionKey2021"] = key2021 }
            });

            var stored = provider.CreateDefaultProtector().Protect("client-secret");

            Assert.Equal("client-secret", new UiPathDataProtector(Convert.FromBase64String(key2021)).Unprotect(stored));
        }

        [Fact]
        public void DatabaseProtection_UnknownNamesAndMalformedKeysAreKeyErrors()
        {
            var provider = new DatabaseProtectionProvider(new DatabaseProtectionSettings
            {
                ActiveEncryptionKeyName = "EncryptionKey2021",
                EncryptionKey2021 = "not base64!"
            });

            Assert.Equal(DataProtectionError.KeyNotFound, Assert.Throws<DataProtectionException>(() => provider.CreateProtector("EncryptionKey2019")).ErrorType);
            Assert.Equal(DataProtectionError.KeyNotFound, Assert.Throws<DataProtectionException>(() => new DatabaseProtectionProvider().CreateDefaultProtector()).ErrorType);
            Assert.Equal(DataProtectionError.InvalidKeyFormat, Assert.Throws<DataProtectionException>(() => provider.CreateDefaultProtector()).ErrorType);
        }

        /// <summary>
        /// A vault in memory: secrets under the test vault's address, reads counted.
        /// </summary>
        internal sealed class InMemoryVault : IAzureKeyVaultClient
        {
            public Dictionary<string, string> Secrets { get; } = new();

            public int Reads { get; private set; }

            public Task<string> GetKeyVaultSecret(string secretIdentifier, CancellationToken cancellationToken = default)
            {
                Reads++;
                return Task.FromResult(Secrets.TryGetValue(secretIdentifier, out var value) ? value : null);
            }

            public Task<string> SetKeyVaultSecret(string secretName, string secretValue, CancellationToken cancellationToken = default)
            {
                var identifier = "https://vault.test/secrets/" + secretName;
                Secrets[identifier] = secretValue;
                return Task.FromResult(identifier);
            }
        }
    }
}
