/*
 * Reads a JSON settings file, encrypts or decrypts chosen string values in place through a
 * ConfigCryptoProvider, and writes the document back as indented JSON. Handle runs a fixed order:
 * parse, validate, build a logger and a provider from settings found inside the same file, toggle
 * values at dotted string paths, toggle values inside listed arrays, then have the provider change
 * the document before writing. The logger and provider are static fields that Handle assigns, so
 * the toggle and write helpers only work after Handle has set them.
 */
using UiPath.ConfigCrypto.Provider;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.ConfigCrypto;

namespace UiPath.ConfigProtector
{
    public static class CryptoHandler
    {
        /// <summary>
        /// Default list of string keys that will be encrypted/decrypted
        /// </summary>
        private static readonly List<string> DefaultStringKeys =
            new List<string>
            {
                "ConnectionStrings.DefaultConnection",
                "ConnectionStrings.ExternalAuditConnection",
                "AppSettings.DatabaseProtectionSettings.EncryptionKey2021",
                "OrchestratorSqlClientSettings.ConnectionString",
                "ForwarderLedgerConfiguration.ConnectionString"
            };

        /// <summary>
        /// Default list of keys from list of objects that will be encrypted/decrypted
        /// </summary>
        private static readonly List<(string PathToList, string KeysPath)> DefaultListKeys =
            new List<(string PathToList, string KeysPath)>
            {
                // An empty KeysPath means each array element is itself the value. Otherwise
                // KeysPath is selected inside each element.
                new ("Jwt.Keys", ""),
                new ("AppSettings.SecureStoreConfigurations", "Context"),
                new ("LedgerConfiguration.Subscribers", "ConnectionString")
            };

        private static ILogger _logger;
        private static ConfigCryptoProvider _configCryptoProvider;

        public static void Handle(CryptoOptions options)
        {
            JObject inputFileJson = ParseInputFile(options.Filename);

            // Validation needs the parsed JSON because encryption is refused once a
            // ConfigEncryptionSettings section exists. A missing file has already thrown in
            // ParseInputFile.
            ValidateOptions(options, inputFileJson);

            using ILoggerFactory factory = LoggerFactory.Create(builder => builder.AddConsole());
            _logger = factory.CreateLogger(typeof(CryptoHandler));
            // Missing signing settings fall back to an empty SigningCredentialSettings. A missing
            // ConfigEncryptionSettings section is not defaulted and is wrapped as null.
            SigningCredentialSettings signingSettings = inputFileJson.SelectToken(options.SigningSettingsPath)?.ToObject<SigningCredentialSettings>();
            ConfigEncryptionSettings encryptionSettings = inputFileJson.SelectToken(nameof(ConfigEncryptionSettings))?.ToObject<ConfigEncryptionSettings>();
            _configCryptoProvider = new ConfigCryptoProvider(factory.CreateLogger<ConfigCryptoProvider>(),  
                Options.Create(signingSettings ?? new SigningCredentialSettings()), Options.Create(encryptionSettings));
    
            // A null ConfigKeys adds no keys. "A.B, C" yields "A.B" and "C" after the defaults, so
            // a key listed twice is toggled twice.
            var configKeys = options
                .ConfigKeys?
                .Split(",")
                .Select(s => s.Trim()) ?? Enumerable.Empty<string>();
            // Pe alone sets the direction of both passes: true encrypts and false decrypts. When
            // both flags are given, the file is encrypted.
            ToggleStringEncryption(inputFileJson, DefaultStringKeys.Concat(configKeys), options.Pe);
            ToggleListEncryption(inputFileJson, DefaultListKeys, options.Pe);
            WriteToOutput(inputFileJson, options);
            _logger.LogInformation($"Success updated file: {options.OutputFile}");
        }

        private static void ValidateOptions(CryptoOptions options, JObject inputFileJson)
        {
            if (!options.Pe && !options.De)
            {
                throw new ArgumentException("Either pe (encryption) or de (decryption) operation has to be specified");
            }
            if (options.Pe)
            {
                if (inputFileJson.SelectToken(nameof(ConfigEncryptionSettings)) is not null)
                {
                    throw new InvalidOperationException($"Config file {options.Filename} is already encrypted");
                }
            }
        }

        private static void WriteToOutput(JObject inputFileJson, CryptoOptions options)
        {
            // ChangeConfiguration receives the already toggled document and the same direction
            // flag before serialization, so its changes are written out too.
            _configCryptoProvider.ChangeConfiguration(inputFileJson, options.Pe);
            var result = JsonConvert.SerializeObject(inputFileJson, Formatting.Indented);
            // WriteAllText replaces any existing file at OutputFile.
            File.WriteAllText(options.OutputFile, result);
        }

        private static JObject ParseInputFile(string appSettingsFileName)
        {
            if (!File.Exists(appSettingsFileName))
            {
                throw new ArgumentException($"Could not find file {appSettingsFileName}");
            }
            var appSettingsFileText = File.ReadAllText(appSettingsFileName);
            // JObject.Parse throws on invalid JSON or a top-level array. The exception reaches
            // Program, which logs it and returns -1.
            return JObject.Parse(appSettingsFileText);
        }

        private static void ToggleStringEncryption(JObject json, IEnumerable<string> stringKeys, bool toggle)
        {
            foreach (var key in stringKeys)
            {
                var tokenObject = json.SelectToken(key);
                // Only a JValue is changed. A missing path, an object or array at the path, or a
                // null, empty or whitespace value is logged and skipped.
                var value = tokenObject as JValue;
                var configValue = value?.Value<string>();
                if (!string.IsNullOrWhiteSpace(configValue))
                {
                    var protectedValue = toggle ? _configCryptoProvider.SymmetricEncrypt(configValue)
                        : _configCryptoProvider.SymmetricDecrypt(configValue);
                    // Setting Value changes the token inside json itself, so the later list pass
                    // and WriteToOutput see the new string.
                    value.Value = protectedValue;
                    _logger.LogInformation($"{tokenObject.Path} value changed");
                }
                else
                {
                    _logger.LogInformation($"{value?.Path ?? key} value not found, skip");
                }
            }
        }

        private static void ToggleListEncryption(JObject json, IEnumerable<(string PathToList, string KeysPath)> listKeys, bool toggle)
        {
            foreach (var (pathToList, keysPath) in listKeys)
            {
                var tokenObject = json.SelectToken(pathToList);
                // A missing path or a token that is not an array skips the whole entry.
                if (tokenObject is not JArray listArray)
                {
                    _logger.LogInformation($"{pathToList}.{keysPath} value not found, skip");
                    continue;
                }
                var listStringValueTokens = new List<JToken>();
                foreach (var item in listArray)
                {
                    // For "AppSettings.SecureStoreConfigurations" with "Context", each element's
                    // Context token is picked. For "Jwt.Keys" with an empty path, each element is
                    // taken directly.
                    var stringValueToken = string.IsNullOrWhiteSpace(keysPath) ? item : item.SelectToken(keysPath);
                    // When the picked token is an array, each child adds its First token only if
                    // that is a JValue: a child array ["x"] adds "x", while an object child's
                    // First is a property and is not added.
                    if (stringValueToken?.Type == JTokenType.Array)
                    {
                        foreach (var arrayItem in stringValueToken.Children())
                        {
                            if (arrayItem.First is JValue value && value != null)
                            {
                                listStringValueTokens.Add(value);
                            }
                        }
                    }
                    else if (stringValueToken is JValue value && value != null)
                    {
                        listStringValueTokens.Add((JValue)stringValueToken);
                    }
                }

                foreach (var stringValueToken in listStringValueTokens)
                {
                    var configValue = stringValueToken?.Value<string>();
                    // Blank values in collected tokens are logged with their JSON path and left as
                    // they are.
                    if (!string.IsNullOrWhiteSpace(configValue))
                    {
                        var protectedValue = toggle ? _configCryptoProvider.SymmetricEncrypt(configValue)
                            : _configCryptoProvider.SymmetricDecrypt(configValue);
                        ((JValue)stringValueToken).Value = protectedValue;
                        _logger.LogInformation($"{stringValueToken.Path} value changed");
                    }
                    else
                    {
                        _logger.LogInformation($"{stringValueToken.Path} value not found, skip");
                    }
                }
            }
        }
    }
}
