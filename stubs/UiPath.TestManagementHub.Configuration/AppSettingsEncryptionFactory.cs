// Stand-in for the maker's settings-encryption library: picks the provider for an encryption
// state. Written from part 217's callers only.
using System;
using System.IO;
using Microsoft.Extensions.Configuration;
using UiPath.TestManagementHub.Configuration.Configuration;
using UiPath.TestManagementHub.Configuration.Encryption;

namespace UiPath.TestManagementHub.Configuration
{
    public interface IAppSettingsEncryptionFactory
    {
        BaseEncryptionProvider GetProvider(EncryptionType encryptionType, IConfiguration configuration);
    }

    public class AppSettingsEncryptionFactory : IAppSettingsEncryptionFactory
    {
        /// <summary>
        /// The machine key ring lives in the folder that "ConfigEncryptionSettings:KeyFolder" names,
        /// else in the machine's common application data folder.
        /// </summary>
        public BaseEncryptionProvider GetProvider(EncryptionType encryptionType, IConfiguration configuration) => encryptionType switch
        {
            EncryptionType.DpapiMachine => new DpapiMachineEncryptionProvider(
                configuration?["ConfigEncryptionSettings:KeyFolder"]
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "UiPathTestManager", "Keys")),
            EncryptionType.SelfEncrypted => new SelfEncryptionProvider(),
            _ => throw new NotSupportedException($"No encryption provider for {encryptionType}.")
        };
    }
}
