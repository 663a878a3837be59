/*
 * Names the two possible sources for the multi-tenant encryption key.
 */
namespace UiPath.DataProtection;

public enum EncryptionKeyProvider
{
    AzureKeyVault,
    ConfigFileKey
}
