/*
 * Two-way string protection, in which Unprotect reverses what Protect produced.
 */
namespace UiPath.Core.Interfaces.Cryptography
{
    public interface IEncryptionProvider
    {
        string Protect(string plainText);
        string Unprotect(string encryptedText);
    }
}
