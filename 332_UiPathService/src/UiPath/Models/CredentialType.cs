/*
 * Enumerates five credential kinds, including one meaning no credential.
 */
namespace UiPath.Models
{
    public enum CredentialType
    {
        UserAndPassword,
        SmartCard,
        NCipher,
        SafeNet,
        NoCredential
    }
}
