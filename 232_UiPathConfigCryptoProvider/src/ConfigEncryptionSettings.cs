/*
 * Holds the thumbprint and RSA-wrapped AES key written to encrypted documents.
 */
namespace UiPath.ConfigCrypto.Provider;

public class ConfigEncryptionSettings
{
    public string? Thumbprint { get; set; }
    
    public string? EncryptedKey { get; set; }
}
