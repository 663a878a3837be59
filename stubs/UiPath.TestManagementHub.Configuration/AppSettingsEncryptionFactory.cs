// Stand-in for the maker's settings-encryption library: picks the provider for an encryption
// state. Written from part 217's callers only.
using System;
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
        public BaseEncryptionProvider GetProvider(EncryptionType encryptionType, IConfiguration configuration) => encryptionType switch
        {
            EncryptionType.DpapiMachine => new DpapiMachineEncryptionProvider(),
            EncryptionType.SelfEncrypted => new SelfEncryptionProvider(),
            _ => throw new NotSupportedException($"No encryption provider for {encryptionType}.")
        };
    }
}
