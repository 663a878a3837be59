/*
 * Stores a string dictionary as a signed token through a platform persist service and reads it
 * back only after checking the signature. On save, the dictionary gets a random "salt" entry if it
 * has none, then StartDateService.UpdateStartDate runs, then Serialize writes every entry as a
 * claim of an HMAC-SHA256 token keyed by that salt. On load, the raw bytes are parsed, the salt
 * claim is read from the unchecked payload and used as the key to verify the signature, and the
 * claims become the dictionary again. Failures are logged and wrapped in the matching
 * KeyValueStorage exception type.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.IdentityModel.Tokens;
using UiPath.Licensing.Library.Core;
using UiPath.Licensing.Library.Core.Exceptions;
using UiPath.Licensing.Library.Extended.Exceptions;

namespace UiPath.Licensing.Library.Extended.Implementation
{
    internal class KeyValueStorage
    {
        /// <summary>
        /// The entry under this name is both a payload claim and the HMAC key, so Serialize and
        /// ValidateToken must agree on it.
        /// </summary>
        public const string SaltKey = "salt";

        private readonly ILicensePersistService _licensePersistService;
        private ILicenseLibraryLogger _logger;

        /// <summary>
        /// Create new key value storage
        /// </summary>
        /// <param name="licensePersistService">Persist service implementation specific to the platform</param>
        /// <param name="logger">Logger used to report errors</param>
        public KeyValueStorage(ILicensePersistService licensePersistService, ILicenseLibraryLogger logger)
        {
            _licensePersistService = licensePersistService;
            _logger = logger;
        }

        /// <summary>
        /// Load dictionary from stored serialized file.
        /// </summary>
        /// <returns>The loaded dictionary</returns>
        public async Task<IDictionary<string, string>> LoadDataAsync()
        {
            byte[] data;

            try
            {
                // A null result is allowed and gives an empty dictionary in Deserialize, not an
                // error.
                data = await _licensePersistService.LoadLicenseDataAsync();
            }
            catch (Exception ex)
            {
                _logger.Error("Unexpected exception:", ex);
                throw new KeyValueStorageLoadException(ex);
            }
            
            return Deserialize(data);
        }

        /// <summary>
        /// Save dictionary to file as signed string using provided persist service.
        /// </summary>
        /// <param name="dictionary">The input dictionary</param>
        /// <param name="licenseStorageType">The desired storage type</param>
        public async Task SaveDataAsync(IDictionary<string, string> dictionary, LicenseStorageType licenseStorageType)
        {
            // Must run before Serialize, which reads dictionary[SaltKey] and fails without it;
            // this also adds the salt to the caller's own dictionary.
            SignDictionary(dictionary);

            // Runs after the salt is set and before serialization, so whatever it changes in the
            // dictionary is included in the signed token.
            StartDateService.UpdateStartDate(dictionary);

            byte[] rawData = Serialize(dictionary);

            try
            {
                await _licensePersistService.SaveLicenseDataAsync(rawData, licenseStorageType);
            }
            catch (Exception ex)
            {
                _logger.Error("Unexpected exception:", ex);
                throw new KeyValueStorageSaveException(ex);
            }
        }

        /// <summary>
        /// Serialize dictionary to byte array
        /// </summary>
        /// <param name="dictionary">The input dictionary</param>
        /// <returns>The serialized data</returns>
        public byte[] Serialize(IDictionary<string, string> dictionary)
        {
            try
            {
                // A missing salt throws KeyNotFoundException here, which surfaces as
                // KeyValueStorageSerializeException.
                string key = dictionary[SaltKey];

                // The key is the UTF-8 bytes of the salt text: a 32-byte Nonce encodes to 44
                // base64 characters, so a 44-byte key.
                var header = new JwtHeader(new SigningCredentials(new SymmetricSecurityKey(Encoding.UTF8.GetBytes(key)),
                    SecurityAlgorithms.HmacSha256Signature));
                var payload = new JwtPayload();

                foreach (KeyValuePair<string, string> keyValuePair in dictionary)
                {
                    // Every entry, including the salt itself, becomes a string claim; the
                    // dictionary's unique keys keep Add from meeting duplicates.
                    payload.Add(keyValuePair.Key, keyValuePair.Value);
                }

                var jwtSecurityToken = new JwtSecurityToken(header, payload);

                var handler = new JwtSecurityTokenHandler();
                var token = handler.WriteToken(jwtSecurityToken);

                return Encoding.UTF8.GetBytes(token);
            }
            catch (Exception ex)
            {
                _logger.Error("Unexpected exception:", ex);
                throw new KeyValueStorageSerializeException(ex);
            }
        }
        
        /// <summary>
        /// Deserialize byte array to dictionary
        /// </summary>
        /// <param name="rawData">The input raw data</param>
        /// <returns>The desired dictionary</returns>
        private IDictionary<string, string> Deserialize(byte[] rawData)
        {
            var dictionary = new Dictionary<string, string>();

            if (null == rawData)
            {
                return dictionary;
            }

            try
            {
                var jwtSecurityToken = ValidateToken(Encoding.UTF8.GetString(rawData));
                // Each claim value is turned back into text with ToString, and a null value stays
                // null.
                jwtSecurityToken.Payload.Keys.ToList().ForEach(key => dictionary[key] = jwtSecurityToken.Payload[key]?.ToString());

                return dictionary;
            }
            catch (LicenseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Error("Unexpected exception:", ex);
                throw new KeyValueStorageDeserializeException(ex);
            }
        }

        private static JwtSecurityToken ValidateToken(string tokenString)
        {
            var jwtHandler = new JwtSecurityTokenHandler();
            // ReadJwtToken parses without verifying anything, which lets the salt be read before
            // the signature is checked.
            var jwtSecurityToken = jwtHandler.ReadJwtToken(tokenString);

            // A missing or non-string salt makes the key construction below throw
            // KeyValueStorageDeserializeException with no inner exception.
            jwtSecurityToken.Payload.TryGetValue(SaltKey, out object secret);

            // Only the signature is checked: expiry, lifetime, audience and issuer are all
            // ignored.
            var tokenValidationParameters = new TokenValidationParameters()
            {
                RequireExpirationTime = false,
                RequireSignedTokens = true,
                ValidateAudience = false,
                ValidateIssuer = false,
                ValidateLifetime = false,
                IssuerSigningKey =
                    new SymmetricSecurityKey(Encoding.UTF8.GetBytes(secret as string ??
                                                                    throw new KeyValueStorageDeserializeException(
                                                                        null)))
            };

            try
            {
                // Argument and invalid-signature errors are wrapped here; other validation
                // exceptions reach Deserialize's general catch.
                jwtHandler.ValidateToken(tokenString, tokenValidationParameters, out var securityToken);
                return securityToken as JwtSecurityToken;
            }
            catch (ArgumentException ae)
            {
                throw new KeyValueStorageDeserializeException(ae);
            }
            catch (SecurityTokenInvalidSignatureException sie)
            {
                throw new KeyValueStorageDeserializeException(sie);
            }
        }

        private void SignDictionary(IDictionary<string, string> dictionary)
        {
            // An existing salt is kept, so the key stays the same across repeated saves of one
            // dictionary.
            if (dictionary.ContainsKey(SaltKey))
            {
                return;
            }

            dictionary[SaltKey] = Nonce;
        }

        /// <summary>
        /// Each read yields a new value from 32 random bytes, encoded as base64.
        /// </summary>
        public virtual string Nonce
        {
            get
            {
                using (RandomNumberGenerator random = new RNGCryptoServiceProvider())
                {
                    byte[] bytes = new byte[32];
                    random.GetBytes(bytes);

                    return Convert.ToBase64String(bytes);
                }
            }
        }
    }
}
