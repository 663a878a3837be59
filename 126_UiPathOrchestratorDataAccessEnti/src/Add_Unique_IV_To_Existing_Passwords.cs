/*
 * Re-encrypts stored robot passwords and credential asset passwords, moving them between an older
 * AES scheme and the data protection service. The older scheme uses one fixed IV for every value.
 * Each pass reads rows over its own connection, using SQL files from resources, and converts every
 * password in memory. It then queues one parameterized UPDATE per row through the migration's Sql
 * method. Robot rows hold the ciphertext directly, while asset rows hold JSON whose Password field
 * carries it, so a PasswordElement subclass hides that difference behind one Password property. Up
 * goes from the fixed-IV scheme to the service, and Down goes the reverse way.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using Abp.Dependency;
    using Castle.Core.Internal;
    using System;
    using System.Security.Cryptography;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Util;
    using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Clauses;
    using Newtonsoft.Json;
    using Extensibility.SecureStores;
    using Abp.Threading;
    using Orchestrator.Core.Exceptions;
    using Orchestrator.Core.DataProtection.Interfaces;
    using Common.Helpers;
    using Resources.Enums;
    using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Types;

    public partial class Add_Unique_IV_To_Existing_Passwords : DbLegacyMigration
    {
        /// <summary>
        /// Chooses the table and key column that UpdateDbPasswords writes to.
        /// </summary>
        private enum EncryptionTarget
        {
            Robot,
            Asset
        }

        /// <summary>
        /// StaticIV means OldStyleEncryptionProvider and EmbededIV means the data protection
        /// service. ReEncrypt accepts only the two cross directions.
        /// </summary>
        private enum EncryptionType
        {
            StaticIV,
            EmbededIV
        }

        /// <summary>
        /// Robots are converted and queued before credential assets. An empty robot set does not
        /// stop the asset pass.
        /// </summary>
        public override void Up()
        {
            // The reader connection is already closed when GetDbPasswords returns, so
            // re-encryption never runs while a reader is open.
            List<PasswordElement> robotPasswords = GetRobotPasswords().ToList();

            if (!robotPasswords.IsNullOrEmpty())
            {
                // ReEncrypt changes each element in place, so this same list then carries the new
                // values into the update.
                ReEncrypt(robotPasswords, EncryptionType.StaticIV, EncryptionType.EmbededIV);

                UpdateRobotPasswords(robotPasswords);
            }

            // Same steps for credential assets, whose stored values are Credential JSON.
            List<PasswordElement> credentialAssetPasswords = GetCredentialAssetPasswords().ToList();

            if (!credentialAssetPasswords.IsNullOrEmpty())
            {
                ReEncrypt(credentialAssetPasswords, EncryptionType.StaticIV, EncryptionType.EmbededIV);

                UpdateCredentialAssetPasswords(credentialAssetPasswords);
            }
        }

        /// <summary>
        /// Reverses Up, robots first: the service decrypts, then the fixed-IV provider encrypts
        /// again.
        /// </summary>
        public override void Down()
        {
            List<PasswordElement> robotPasswords = GetRobotPasswords().ToList();

            if (!robotPasswords.IsNullOrEmpty())
            {
                ReEncrypt(robotPasswords, EncryptionType.EmbededIV, EncryptionType.StaticIV);

                UpdateRobotPasswords(robotPasswords);
            }

            List<PasswordElement> credentialAssetPasswords = GetCredentialAssetPasswords().ToList();

            if (!credentialAssetPasswords.IsNullOrEmpty())
            {
                ReEncrypt(credentialAssetPasswords, EncryptionType.EmbededIV, EncryptionType.StaticIV);

                UpdateCredentialAssetPasswords(credentialAssetPasswords);
            }
        }

        /// <summary>
        /// Robot rows store the ciphertext as the whole value, so plain PasswordElement objects are
        /// built.
        /// </summary>
        private IEnumerable<PasswordElement> GetRobotPasswords()
        {
            return GetDbPasswords("GetRobotPasswords.sql", false);
        }

        /// <summary>
        /// Asset values wrap the ciphertext in JSON, so EmbeddedPassword objects are built.
        /// </summary>
        private IEnumerable<PasswordElement> GetCredentialAssetPasswords()
        {
            return GetDbPasswords("GetCredentialAssetPasswords.sql", true);
        }

        /// <summary>
        /// Runs a query loaded from the AddIVToPasswords resource folder. Column 0 must be a bigint
        /// id and column 1 a non-null string, or GetInt64 and GetString throw. No rows gives an
        /// empty list.
        /// </summary>
        private IEnumerable<PasswordElement> GetDbPasswords(string selectQueryFile, bool passwordEmbeddedInCredential)
        {
            var elements = new List<PasswordElement>();

            var selectRobotPasswordsSql = TSql.GetSqlFromResouce("AddIVToPasswords", selectQueryFile);

            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();

                using (var readRobotPasswordsCommand = new SqlCommand(selectRobotPasswordsSql, connection))
                {
                    using (var reader = readRobotPasswordsCommand.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            long id = reader.GetInt64(0);
                            string passwordFromDb = reader.GetString(1);

                            if (passwordEmbeddedInCredential)
                            {
                                elements.Add(new EmbeddedPassword { EntityId = id, DbPasswordValue = passwordFromDb });
                            }
                            else
                            {
                                elements.Add(new PasswordElement { EntityId = id, DbPasswordValue = passwordFromDb });
                            }
                        }

                        return elements;
                    }
                }
            }
        }

        /// <summary>
        /// Holds one row's key and its raw stored value. The base Password property reads and
        /// writes that value unchanged.
        /// </summary>
        private class PasswordElement
        {
            public long EntityId { get; set; }

            public string DbPasswordValue { get; set; }

            /// <summary>
            /// Virtual so a subclass can map Password onto a field inside the stored text, while
            /// ReEncrypt only ever touches Password.
            /// </summary>
            public virtual string Password
            {
                get
                {
                    return DbPasswordValue;
                }

                set
                {
                    DbPasswordValue = value;
                }
            }
        }

        /// <summary>
        /// Treats DbPasswordValue as serialized Credential JSON. Every get deserializes it, and
        /// every set replaces Password and serializes the whole Credential again.
        /// </summary>
        private class EmbeddedPassword : PasswordElement
        {
            public override string Password
            {
                get
                {
                    var credential = JsonConvert.DeserializeObject<Credential>(this.DbPasswordValue);

                    return credential.Password;
                }

                set
                {
                    var credential = JsonConvert.DeserializeObject<Credential>(this.DbPasswordValue);

                    credential.Password = value;

                    // The setter rewrites the JSON, so UpdateDbPasswords stores DbPasswordValue,
                    // not the bare password.
                    this.DbPasswordValue = JsonConvert.SerializeObject(credential);
                }
            }
        }

        /// <summary>
        /// For each element, decrypts Password with the source scheme, encrypts the plaintext with
        /// the target scheme and assigns the result back. Any other pair of types, including a type
        /// paired with itself, throws at the first element before it changes. An empty list does
        /// nothing.
        /// </summary>
        private void ReEncrypt(IEnumerable<PasswordElement> passwordElements, EncryptionType fromEncryptionType, EncryptionType toEncryptionType)
        {
            foreach (var element in passwordElements)
            {
                var currentPasswordPlain = string.Empty;
                var currentPasswordEncrypted = element.Password;
                var newPasswordEncrypted = string.Empty;

                // A new provider and a new service scope are made for every element, and the key
                // is fetched through GetSecureAppSettingsValue each time.
                var encryptionProviderBeforeDataProtection = new OldStyleEncryptionProvider(GetSecureAppSettingsValue("EncryptionKey"));

                // The resolved service is released when this using block ends.
                using (var encryptionHelper = IocManager.Instance.ResolveAsDisposable<IDataProtectionService>())
                {
                    if (fromEncryptionType == EncryptionType.StaticIV && toEncryptionType == EncryptionType.EmbededIV)
                    {
                        // If the old ciphertext fails to decrypt, Unprotect throws, so nothing
                        // is encrypted or written as the new password.
                        currentPasswordPlain = encryptionProviderBeforeDataProtection.Unprotect(currentPasswordEncrypted);

                        // AsyncHelper.RunSync blocks on the async call, because migration methods
                        // are synchronous.
                        newPasswordEncrypted = AsyncHelper.RunSync(() => encryptionHelper.Object.ProtectAsync(currentPasswordPlain));
                    }
                    else if (fromEncryptionType == EncryptionType.EmbededIV && toEncryptionType == EncryptionType.StaticIV)
                    {
                        // The reverse order: the service decrypts first, then the old provider
                        // encrypts with the fixed IV.
                        currentPasswordPlain = AsyncHelper.RunSync(() => encryptionHelper.Object.UnprotectAsync(currentPasswordEncrypted));

                        // Protect also throws on failure, so Down does not store blanks.
                        newPasswordEncrypted = encryptionProviderBeforeDataProtection.Protect(currentPasswordPlain);
                    }
                    else
                    {
                        throw new LocalizedException(ErrorCode.InvalidArgument, LocalizableMessage.Create("CannotReEncrypt", fromEncryptionType, toEncryptionType));
                    }
                }

                // Assigned after the scope is disposed. For EmbeddedPassword this rewrites the
                // JSON.
                element.Password = newPasswordEncrypted;
            }
        }

        private void UpdateRobotPasswords(IEnumerable<PasswordElement> newRobotPasswords)
        {
            UpdateDbPasswords(newRobotPasswords, EncryptionTarget.Robot);
        }

        private void UpdateCredentialAssetPasswords(IEnumerable<PasswordElement> newCredentialAssetPasswords)
        {
            UpdateDbPasswords(newCredentialAssetPasswords, EncryptionTarget.Asset);
        }

        /// <summary>
        /// Queues one UPDATE per element: robot rows match RobotId in RobotCredentials, and asset
        /// rows match Id in AssetValues. Value and id travel as SqlParameters, so no quoting is
        /// done here.
        /// </summary>
        private void UpdateDbPasswords(IEnumerable<PasswordElement> newPasswordElements, EncryptionTarget encryptionTarget)
        {
            foreach (var element in newPasswordElements)
            {
                var sqlGenerator = new SqlGenerator();
                var sql = encryptionTarget == EncryptionTarget.Robot ?
                    "UPDATE RobotCredentials SET[Password] = @value WHERE RobotId = @entityId;" :
                    "UPDATE AssetValues SET[Value] = @value WHERE Id = @entityId;";

                // CreateExecutableSqlStatement gets the text, the command type and both
                // parameters, and its string result is what goes to Sql.
                var sqlStatement = sqlGenerator.CreateExecutableSqlStatement(sql,
                    System.Data.CommandType.Text,
                    new SqlParameter("value", element.DbPasswordValue),
                    new SqlParameter("entityId", element.EntityId));

                // Sql only queues the statement. It runs with the migration's other operations,
                // after all the reads above are done.
                this.Sql(sqlStatement);
            }
        }

        /// <summary>
        /// AES with the configured 256-bit key and one constant IV shared by every value, so equal
        /// plaintexts give equal ciphertexts. ReEncrypt uses it for the StaticIV side.
        /// </summary>
        private class OldStyleEncryptionProvider
        {
            // 256/8 = 32. AES-256
            private const int KeySize = 256;

            /// <summary>
            /// The AES block is 128 bits, and the IV given to CreateEncryptor and CreateDecryptor
            /// must match that size.
            /// </summary>
            private const int BlockSize = 128;

            /// <summary>
            /// The same IV serves every value in this scheme, so changing it would make all values
            /// written with it unreadable.
            /// </summary>
            private const string EncodedIV = "wHse3OcekUipffqVzIeQcg==";

            /// <summary>
            /// Base64 key text from settings. It is decoded again on every Protect or Unprotect
            /// call.
            /// </summary>
            private readonly string _encodedKey;

            public OldStyleEncryptionProvider(string encodedKey)
            {
                _encodedKey = encodedKey;
            }

            /// <summary>
            /// Encrypts with the key and fixed IV, using the provider's default CBC mode and PKCS7
            /// padding, and returns Base64. StreamWriter writes the text as UTF-8 without a byte
            /// order mark.
            /// </summary>
            public string Protect(string plainText)
            {
                using (var aes = new AesCryptoServiceProvider())
                {
                    // Key and IV are decoded for each call, and a bad key throws before anything
                    // is encrypted.
                    GetKeyIVFromConfiguration(out var key, out var iv);

                    aes.BlockSize = BlockSize;
                    aes.KeySize = KeySize;

                    var encryptor = aes.CreateEncryptor(key, iv);

                    byte[] bytes;

                    using (var memoryStream = new MemoryStream())
                    {
                        using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                        {
                            // Disposing the writer and then the crypto stream flushes the final
                            // padded block into the memory stream.
                            using (var streamWriter = new StreamWriter(cryptoStream))
                            {
                                streamWriter.Write(plainText);
                            }
                        }

                        // ToArray comes after the CryptoStream is disposed, because reading
                        // earlier would miss the last block. MemoryStream still allows ToArray
                        // once closed.
                        bytes = memoryStream.ToArray();
                    }

                    return Convert.ToBase64String(bytes);
                }
            }

            /// <summary>
            /// Reverses Protect: it Base64-decodes, decrypts with the same key and IV, and reads
            /// UTF-8 text. Invalid Base64 throws FormatException, and a wrong key or damaged data
            /// usually fails the padding check with CryptographicException.
            /// </summary>
            public string Unprotect(string encryptedText)
            {
                using (var aes = new AesCryptoServiceProvider())
                {
                    GetKeyIVFromConfiguration(out var key, out var iv);

                    aes.BlockSize = BlockSize;
                    aes.KeySize = KeySize;

                    var decryptor = aes.CreateDecryptor(key, iv);

                    using (var memoryStream = new MemoryStream(Convert.FromBase64String(encryptedText)))
                    {
                        using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                        {
                            using (var streamReader = new StreamReader(cryptoStream))
                            {
                                return streamReader.ReadToEnd();
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Fills the IV from the constant and the key from the text given to the constructor.
            /// Both are decoded as Base64.
            /// </summary>
            private void GetKeyIVFromConfiguration(out byte[] key, out byte[] iv)
            {
                iv = Convert.FromBase64String(EncodedIV);

                // A missing key throws here and reaches the caller of Protect or Unprotect.
                if (string.IsNullOrEmpty(_encodedKey))
                {
                    throw new LocalizedException(ErrorCode.InvalidArgument,
                                                 LocalizableMessage.Create("InvalidArgument", nameof(_encodedKey)));
                }

                // Key text that is not valid Base64 throws FormatException here.
                key = Convert.FromBase64String(_encodedKey);

                // Key text that decodes to zero bytes is also rejected.
                if (key == null || key.Length == 0)
                    throw new LocalizedException(ErrorCode.InvalidArgument, LocalizableMessage.Create("InvalidArgument", nameof(key)));
            }
        }
    }
}
