/*
 * Groups the settable cipher, chaining and hash choices with unsigned block, key and salt sizes
 * and the salt bytes.
 */
namespace UiPath.Excel.Encryption;

internal interface IEncryptionOptions
{
    CipherAlgorithm CipherAlgorithm { get; set; }
    CipherChaining CipherChaining { get; set; }
    HashAlgorithms HashAlgorithm { get; set; }
    uint BlockSize { get; set; }
    uint KeyBits { get; set; }
    uint SaltSize { get; set; }
    byte[] SaltValue { get; set; }
}
