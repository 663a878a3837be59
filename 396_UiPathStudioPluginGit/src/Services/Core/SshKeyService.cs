/*
 * Remembers, per remote URI, which SSH key files were last used, and keeps the key passphrase in
 * the credentials manager under the private-key path. Each URI maps to a JSON file in the SSH auth
 * folder, named by the SHA-256 hash of the URI and holding only the two key paths. Loading reads
 * that file and pairs it with the stored passphrase; saving stores the passphrase first, then
 * writes the file. Both trace and swallow exceptions inside their try blocks, so a failed load
 * yields null and a failed save is only traced.
 */
namespace UiPath.Studio.Plugin.Git.Services.Core
{
    using System;
    using System.IO;
    using System.IO.Abstractions;

    using Interfaces.Core;

    using Newtonsoft.Json;

    using SourceControl.Shared.Services.UI;

    using UiPath.Shared;
    using UiPath.Studio.App.Credentials;
    using UiPath.Studio.Contracts;
    using UiPath.Studio.Shared.Utilities;

    public class SshKeyService : ISshKeyService
    {
        private readonly ICredentialsManagerService _credentialsManager;
        private readonly IFileSystem _fileSystem;
        private readonly IGitPathConstants _pathConstants;

        public SshKeyService(IFileSystem fileSystem, ICredentialsManagerService credentialsManager,
            IGitPathConstants pathConstants)
        {
            _fileSystem = fileSystem;
            _credentialsManager = credentialsManager;
            _pathConstants = pathConstants;
        }

        public ISshKeyFileLogin LoadCredentials(string uri)
        {
            try
            {
                var credentials = new SshPemRsaFileLogin();

                var loginDataFile = GetLoginDataFilePath(uri);
                if (!_fileSystem.File.Exists(loginDataFile))
                {
                    // No file for this URI means no keys have been remembered for it.
                    return null;
                }

                LoginData login;

                using (var fs = new StreamReader(loginDataFile))
                {
                    // A JSON null deserializes to null, which the next check turns into a null
                    // return.
                    login = CreateJsonSerializer().Deserialize(fs, typeof(LoginData)) as LoginData;
                }

                if (string.IsNullOrEmpty(login?.PrivateKey))
                {
                    return null;
                }

                // The passphrase is looked up by the private-key path, the same key
                // SaveCredentials stores it under.
                var userPasswordLogin = _credentialsManager.Load(login.PrivateKey);

                credentials.PrivateKeyPath = login.PrivateKey;
                credentials.PublicKeyPath = login.PublicKey;
                // Without a stored passphrase an empty SecureString is used, so PassPhrase is
                // never null on a returned login.
                credentials.PassPhrase = userPasswordLogin?.Password ?? new System.Security.SecureString();

                return credentials;
            }
            catch (Exception e)
            {
                ExceptionMethods.Trace(e, "LoadCredentials");
            }

            return null;
        }

        public void SaveCredentials(string uri, ISshKeyFileLogin login)
        {
            // A null login or a blank URI throws before the try, so these errors reach the caller,
            // unlike failures later on.
            if (login == null)
            {
                throw new ArgumentNullException(nameof(login));
            }

            if (string.IsNullOrWhiteSpace(uri))
            {
                throw new ArgumentNullException(nameof(uri));
            }

            try
            {
                // The passphrase is stored only when both it and the private-key path are present;
                // an empty SecureString still counts as present and is saved.
                if (login.PassPhrase != null && !string.IsNullOrWhiteSpace(login.PrivateKeyPath))
                {
                    _credentialsManager.Save(login.PrivateKeyPath,
                        new UserPasswordLogin()
                        {
                            User = string.Empty,
                            Password = login.PassPhrase
                        });
                }

                // Only the two paths go to the file; the passphrase stays in the credentials
                // manager.
                var lastUsedKeyFiles = new LoginData
                {
                    PrivateKey = login.PrivateKeyPath,
                    PublicKey = login.PublicKeyPath
                };

                // StreamWriter creates the file for this URI or overwrites it, so the last save
                // wins.
                using (var fs = new StreamWriter(GetLoginDataFilePath(uri)))
                {
                    CreateJsonSerializer().Serialize(fs, lastUsedKeyFiles);
                }
            }
            catch (Exception e)
            {
                ExceptionMethods.Trace(e, "SaveCredentials");
            }
        }

        private static JsonSerializer CreateJsonSerializer()
        {
            return JsonSerializer.CreateDefault();
        }

        private string GetLoginDataFilePath(string uri)
        {
            // Hashing the URI gives a file name fixed for each URI, so load and save for the same
            // URI reach the same file.
            var uriHashedMd5 = HashUtils.ComputeSHA256Hash(uri);
            // Creating the folder here lets both load and save assume it exists; CreateDirectory
            // does nothing when it is already there.
            _fileSystem.Directory.CreateDirectory(_pathConstants.SshAuthFolder);
            return _fileSystem.Path.Combine(_pathConstants.SshAuthFolder, uriHashedMd5);
        }

        private class LoginData
        {
            public string PrivateKey { get; set; }

            public string PublicKey { get; set; }
        }
    }
}
