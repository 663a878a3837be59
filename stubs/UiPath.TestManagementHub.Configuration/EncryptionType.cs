// Stand-in for the maker's settings-encryption library: how the secret values of a settings file
// are kept. Written from part 217's callers only.
namespace UiPath.TestManagementHub.Configuration.Configuration
{
    /// <summary>
    /// None and Plaintext are one state (nothing encrypted), the zero value, so a settings file
    /// without the key reads back as not encrypted.
    /// </summary>
    public enum EncryptionType
    {
        None = 0,
        Plaintext = None,
        RSA = 1,
        DpapiMachine = 2,
        SelfEncrypted = 3
    }
}
