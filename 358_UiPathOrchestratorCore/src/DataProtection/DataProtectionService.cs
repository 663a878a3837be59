using System;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Abp.Dependency;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.DataProtection.Interfaces;
using UiPath.Orchestrator.Core.Settings;

namespace UiPath.Orchestrator.Core.DataProtection
{
    /// <summary>
    /// Protects texts with AES-256 (<see cref="Aes256Encryptor"/>) under the key of the config
    /// file's "EncryptionKey" setting (base64 of 32 bytes), the one key of the host and of every
    /// tenant, as the data-protection settings' default (no key per tenant) has it. Without the
    /// setting nothing can be protected or read back.
    /// </summary>
    public class DataProtectionService : IDataProtectionService, ISingletonDependency
    {
        private readonly Lazy<byte[]> _key;

        public DataProtectionService(ISettingsProvider settingsProvider)
        {
            _key = new Lazy<byte[]>(() => settingsProvider.EncryptionKeyToByteArray()
                ?? throw new InvalidOperationException("The EncryptionKey setting is missing."));
        }

        public Task<string> ProtectAsync(string plainText, int? tenantId = null) => Task.FromResult(Aes256Encryptor.Protect(plainText, _key.Value));

        public Task<string> ProtectSensitiveSettingAsync(string plainText, int? tenantId = null) => ProtectAsync(plainText, tenantId);

        public Task<string> UnprotectAsync(string protectedString, int? tenantId = null) => Task.FromResult(Aes256Encryptor.Unprotect(protectedString, _key.Value));

        public Task<string> UnprotectSensitiveSettingAsync(string settingName, string settingValue, int? tenantId = null) => UnprotectAsync(settingValue, tenantId);

        public Task<byte[]> GenerateHmacSha256Async(byte[] data, int? tenantId = null) => Task.FromResult(HMACSHA256.HashData(_key.Value, data));

        /// <summary>
        /// A tenant has no key of its own, so there is nothing to prepare.
        /// </summary>
        public Task InitializeTenantAsync(int tenantId) => Task.CompletedTask;
    }
}
