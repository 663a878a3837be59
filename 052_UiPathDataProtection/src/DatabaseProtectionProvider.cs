using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.IdentityServer.Application.Settings;
using UiPath.Platform.Logging.Abstractions;

namespace UiPath.DataProtection
{
    /// <summary>
    /// Database Protection key provider implementation
    /// </summary>
    public class DatabaseProtectionProvider : IDatabaseProtectionProvider
    {
        private readonly IUiPathLogger<DatabaseProtectionProvider> _logger;
        /// <summary>
        /// Used when settings give no active key name; CreateDefaultProtector encrypts new data
        /// with this key.
        /// </summary>
        public string ActiveKeyName { get; set; } = "EncryptionKey2021"; //defaults to current key (the logical-to-physical key mapping). Values come from the appsettings.

        private readonly Dictionary<string, string> _keyChain = new();
        /// <summary>
        /// With null settings the key chain stays empty and every CreateProtector call throws
        /// KeyNotFound.
        /// </summary>
        public DatabaseProtectionProvider(DatabaseProtectionSettings settings = null, IUiPathLogger<DatabaseProtectionProvider> logger = null)
        {
            _logger ??= logger; 

            //get the values for logical-to-physical key mapping from the appsettings
            //This method is used by the CreateDefaultProtector, CreateProtector, CreateProtectorByKey methods -for decryption of the existing data
            if (settings != null)
            {
                // Every settings property other than the two handled by name is added to the key
                // chain under its property name, so each one must hold a Base64 key.
                var properties = settings.GetType().GetProperties();

                foreach (var prop in properties)
                {
                    if (prop.Name == nameof(settings.ActiveEncryptionKeyName))
                    {
                        // Keeps the default ActiveKeyName if ActiveEncryptionKeyName is null.
                        var activeKeyName = prop.GetValue(settings)?.ToString();
                        ActiveKeyName = activeKeyName ?? ActiveKeyName;
                    }
                    else if (prop.Name == nameof(settings.EncryptionKeys))
                    {
                        var activeKeys = settings.EncryptionKeys ?? new Dictionary<string, string>();
                        foreach (var kvp in activeKeys)
                        {
                            // On a duplicate name the first entry is kept; later ones are only
                            // logged at trace level.
                            var operationResult = _keyChain.TryAdd(kvp.Key, kvp.Value);
                            if (_logger != null)
                            {
                                if (operationResult)
                                {
                                    _logger.LogTrace("Added Key " + kvp.Key + " into keychain for DatabaseProtectionProvider.");
                                }
                                else
                                {
                                    _logger.LogTrace("Failed to add Key " + kvp.Key + " into keychain for DatabaseProtectionProvider. The key may already exists.");
                                }
                            }
                        }
                    }
                    else if (prop.GetValue(settings) is { } key)
                    {
                        // Entries from EncryptionKeys are added before or after these depending on
                        // property order, and TryAdd keeps whichever came first; an unset key is
                        // left out.
                        _keyChain.TryAdd(prop.Name, key.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Creates a default database encryption/decryption protection provider. It will be used to store the data
        /// </summary>
        /// <returns></returns>
        public IUiPathDataProtector CreateDefaultProtector()
        {
            return CreateProtector(ActiveKeyName);
        }

        /// <summary>
        /// Creates an <see cref="IUiPathDataProtector" /> given a logical encryption name. The physical encryption key
        /// is obtained from the <see cref="IKeyProvider" />.
        /// </summary>
        /// <param name="keyName">Encryption key name</param>
        /// <returns></returns>
        public IUiPathDataProtector CreateProtector(string keyName)
        {
            // Looks up the logical name to get the physical Base64 key, so old data can still be
            // read with retired key names.
            if (string.IsNullOrEmpty(keyName) || !_keyChain.TryGetValue(keyName, out string encryptionKey))
            {
                _logger?.LogError(
                    "KeyName {keyName} is null or empty, or it is not found in the key chain", keyName.AsNotPii());
                
                throw new DataProtectionException(IdentityServer.Resources.Server.Resource.EncryptionKeyNotFound, DataProtectionError.KeyNotFound);
            }

            return CreateProtectorByKey(encryptionKey);
        }

        /// <summary>
        /// Creates an <see cref="IUiPathDataProtector" /> given a physical encryption key.
        /// </summary>
        /// <param name="encryptionKey">Actual encryption key as a string. </param>
        /// <returns></returns>
        public IUiPathDataProtector CreateProtectorByKey(string encryptionKey)
        {
            // Throws KeyNotFound for an empty key and InvalidKeyFormat for non-Base64 input; key
            // length is checked only when AES is first used.
            if (string.IsNullOrEmpty(encryptionKey))
            {
                _logger?.LogError("Encryption key is null or empty");

                throw new DataProtectionException(IdentityServer.Resources.Server.Resource.EncryptionKeyNotFound, DataProtectionError.KeyNotFound);
            }

            byte[] encKey;
            try
            {
                encKey = Convert.FromBase64String(encryptionKey);
            }
            catch (FormatException ex)
            {
                _logger?.LogError(
                    "Encryption key is having invalid format. Failed to convert to byte[].");
                
                throw new DataProtectionException(IdentityServer.Resources.Server.Resource.InvalidEncryptionKey, ex, DataProtectionError.InvalidKeyFormat);
            }

            return new UiPathDataProtector(encKey);
        }
    }
}
