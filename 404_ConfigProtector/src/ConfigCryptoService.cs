/*
 * Encrypts or decrypts a fixed set of connection strings in a JSON settings file and writes the
 * result to a separate output file. One flag picks the direction. GetEncryptKey first supplies the
 * symmetric key: a freshly generated one for encryption, or one recovered from the file's
 * ConfigEncryptionSettings.EncryptedKey for decryption. CrytoOp then applies the same provider
 * operation to each known connection string field, skipping absent or blank ones. Finally it
 * stores the wrapped key with the provider's thumbprint, or removes that section so a decrypted
 * file carries no key entry.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Web.Extensions.Utils;

namespace ConfigProtector
{
    internal class ConfigCryptoService
    {
        private readonly ILogger _logger;
        private readonly ConfigCryptoProvider _configCryptoProvider;

        public ConfigCryptoService(ConfigCryptoProvider configCryptoProvider, ILogger logger)
        {
            _logger = logger;
            _configCryptoProvider = configCryptoProvider;
        }

        /// <summary>
        /// On encryption a new key is generated on every call. On decryption the input file is
        /// parsed separately and the stored value is unwrapped by the provider's DecryptKey. The
        /// returned string is then read as Base64 of the raw key bytes, which mirrors how the
        /// encrypt path stores the key.
        /// </summary>
        private byte[] GetEncryptKey(CryptoOptions encryptOptions, bool isEncrypt)
        {
            if (isEncrypt)
                return _configCryptoProvider.GenerateEncryptKey();
            var appSettingsFile = JObject.Parse(File.ReadAllText(encryptOptions.Filename));
            var encryptKeyBase64 = (string)appSettingsFile["ConfigEncryptionSettings"]["EncryptedKey"];
            // Null, empty or whitespace values fail here before any field is touched, so no output
            // file is written.
            if (string.IsNullOrWhiteSpace(encryptKeyBase64))
            {
                throw new InvalidOperationException("Could not find encrypted key in appsettings file ConfigEncryptionSettings.EncryptedKey");
            }
            return Convert.FromBase64String(_configCryptoProvider.DecryptKey(encryptKeyBase64));
        }

        /// <summary>
        /// Every non-blank field is transformed on each call with no check of its current state, so
        /// encrypting an already encrypted file encrypts the ciphertext again under a new key.
        /// </summary>
        public void CrytoOp(CryptoOptions encryptOptions, bool isEncrypt)
        {
            // dynamic lets the chained indexing and assignments below work directly on the parsed
            // JSON tree, so each change lands in the object that is serialized at the end.
            dynamic appSettingsFile = JsonConvert.DeserializeObject(File.ReadAllText(encryptOptions.Filename));

            Func<byte[], string, string> cryptoOp;
            // The key is obtained before any field is rewritten, so a missing stored key on
            // decrypt stops the run early.
            var encryptKeyBytes = GetEncryptKey(encryptOptions, isEncrypt);

            if (isEncrypt)
                cryptoOp = _configCryptoProvider.SymmetricEncrypt;
            else
                cryptoOp = _configCryptoProvider.SymmetricDecrypt;

            // Handle ConnectionStrings.DefaultConnection
            string serviceDbConnectionString = appSettingsFile["ConnectionStrings"]?["DefaultConnection"];
            // The null-conditional read above turns a missing ConnectionStrings section into null,
            // which is logged as a skip rather than throwing.
            if (!string.IsNullOrWhiteSpace(serviceDbConnectionString))
            {
                var newencryptedServiceDbConnectionString = cryptoOp(encryptKeyBytes, serviceDbConnectionString);
                appSettingsFile["ConnectionStrings"]["DefaultConnection"] = newencryptedServiceDbConnectionString;
                _logger.LogInformation("ConnectionStrings.DefaultConnection has changed");
            }
            else
            {
                _logger.LogInformation("ConnectionStrings.DefaultConnection value not found, skip");
            }

            // Handle ConnectionStrings.ExternalAuditConnection
            string externalAuditDbConnectionString = (string)appSettingsFile["ConnectionStrings"]?["ExternalAuditConnection"];
            if (!string.IsNullOrWhiteSpace(externalAuditDbConnectionString))
            {
                var newencryptedExternalAuditDbConnectionString = cryptoOp(encryptKeyBytes, externalAuditDbConnectionString);
                appSettingsFile["ConnectionStrings"]["ExternalAuditConnection"] = newencryptedExternalAuditDbConnectionString;
                _logger.LogInformation("ConnectionStrings.ExternalAuditConnection has changed");
            }
            else
            {
                _logger.LogInformation("ConnectionStrings.ExternalAuditConnection value not found, skip");
            }

            // Handle OrchestratorSqlClientSettings.ConnectionString
            string olderConnectionString = (string)appSettingsFile["OrchestratorSqlClientSettings"]?["ConnectionString"];
            if (!string.IsNullOrWhiteSpace(olderConnectionString))
            {
                var encryptedOrchestratorSqlClientSettingConnString = cryptoOp(encryptKeyBytes, olderConnectionString);
                appSettingsFile["OrchestratorSqlClientSettings"]["ConnectionString"] = encryptedOrchestratorSqlClientSettingConnString;
                _logger.LogInformation("OrchestratorSqlClientSettings.ConnectionString has changed");
            }
            else
            {
                _logger.LogInformation("OrchestratorSqlClientSettings.ConnectionString value not found, skip");
            }

            // Handle LedgerConfiguration.Subscribers.ConnectionString
            JArray Subscribers = (JArray)appSettingsFile["LedgerConfiguration"]?["Subscribers"];
            if (Subscribers != null)
            {
                int index = 0;
                // Each subscriber is an object inside the array held by appSettingsFile, so
                // assigning its ConnectionString edits the document in place. The index counts
                // every entry, including skipped ones, so the logged position matches the array
                // position. For example, a blank first entry and a filled second entry log [0]
                // skip and [1] changed.
                foreach (dynamic subscriber in Subscribers)
                {
                    string sqlServerConnString = (string)subscriber["ConnectionString"];
                    if (!string.IsNullOrWhiteSpace(sqlServerConnString))
                    {
                        var encryptedLedgerSettingsSqlServerConnString = cryptoOp(encryptKeyBytes, sqlServerConnString);
                        subscriber["ConnectionString"] = encryptedLedgerSettingsSqlServerConnString;
                        _logger.LogInformation($"Subscribers.ConnectionString[{index}] has changed");
                    }
                    else
                    {
                        _logger.LogInformation($"Subscribers.ConnectionString[{index}] value not found, skip");
                    }
                    index++;
                }
            }
            else
            {
                _logger.LogInformation("LedgerConfiguration.Subscribers value not found, skip");
            }

            // Save settings
            if (isEncrypt)
            {
                // The key is Base64-encoded and then wrapped by EncryptKey, the form that
                // GetEncryptKey unwraps and decodes on decrypt.
                string encryptKeyBase64 = Convert.ToBase64String(encryptKeyBytes);
                appSettingsFile["ConfigEncryptionSettings"] = JToken.FromObject(new ConfigEncryptionSettings
                {
                    Thumbprint = _configCryptoProvider.Thumbprint,
                    EncryptedKey = _configCryptoProvider.EncryptKey(encryptKeyBase64)
                });
            }
            else
            {
                // On this path the section exists, because GetEncryptKey already threw when its
                // EncryptedKey was blank.
                appSettingsFile.Property("ConfigEncryptionSettings").Remove();
            }

            // Write the result to the output file
            string output = JsonConvert.SerializeObject(appSettingsFile, Newtonsoft.Json.Formatting.Indented);
            // Output goes to OutputFile rather than Filename, so the input file stays unchanged
            // unless both name the same path.
            File.WriteAllText(encryptOptions.OutputFile, output);
        }
    }
}
