/*
 * Encrypts and decrypts strings with AES-256 in CBC mode with PKCS7 padding, fetching the key from
 * an IKeyProvider on every call and generating a fresh random IV for each encryption. ProtectAsync
 * puts the IV in front of the ciphertext and base64-encodes both. UnprotectAsync reverses that
 * split and hands the pieces to the protected byte-level overload. The protected ProtectIvAsync
 * and UnprotectAsync overloads work on raw bytes and IVs, while the string overloads define the
 * stored format.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace UiPath.TestManagementHub.Common.Security.DataProtection;

public class DefaultDataProtector(
    ILogger<DefaultDataProtector> logger,
    IKeyProvider encryptionKeyProvider) : IDataProtector
{
    protected readonly ILogger<DefaultDataProtector> Logger = logger ?? throw new ArgumentNullException(nameof(logger));
    
    private readonly IKeyProvider _encryptionKeyProvider = encryptionKeyProvider ?? throw new ArgumentNullException(nameof(encryptionKeyProvider));
    

    private const int EncryptionBlockSize = 128;
    private const int EncryptionKeySize = 256;
    
    
    /// <summary>
    /// Equals the 128-bit block size in bytes; both the IV prefix length and the split in
    /// UnprotectAsync depend on it.
    /// </summary>
    private const int IVSizeInBytes = 16;
    
    /// <summary>
    /// Generates a cryptographic random secure string that can be used for encryption.
    /// </summary>
    public string GetRandomEncryptionKey()
    {
        using AesCryptoServiceProvider cryptoService = GetNewEncryptionService();

        // Setting KeySize to 256 makes the provider generate a random 32-byte key, which encodes
        // to a 44-character base64 string.
        byte[] key = cryptoService.Key;

        return Convert.ToBase64String(key);
    }

    /// <summary>
    /// Standard encryption method that builds the result string by:
    /// - encrypting the plain text with the static key and a random IV
    /// - creating a string that contains the IV followed by the encrypted bytes
    /// </summary>
    /// <param name="plainText">The text that will be encrypted.</param>
    public async Task<string> ProtectAsync(string plainText, CancellationToken cancellationToken = default)
    {
        var (encryptedBytes,iv) = await ProtectIvAsync(plainText, cancellationToken);

        // For plain text "abc", the three UTF-8 bytes pad to one 16-byte block, so 16 IV bytes
        // plus 16 cipher bytes give 32 bytes and 44 base64 characters.
        string encryptedTextWithIVPrefix = Convert.ToBase64String(iv.Concat(encryptedBytes).ToArray());
        return encryptedTextWithIVPrefix;
    }

    public async Task<string> UnprotectAsync(string encryptedTextWithIVPrefix, CancellationToken cancellationToken = default)
    {
        string plainText;
        try
        {
            byte[] encryptedTextWithIVPrefixBytes = Convert.FromBase64String(encryptedTextWithIVPrefix);

            // Input shorter than 16 bytes yields a short IV, which makes creating the decryptor
            // throw and ends in the empty-string fallback.
            byte[] iv = encryptedTextWithIVPrefixBytes.Take(IVSizeInBytes).ToArray();
            byte[] encryptedBytes = encryptedTextWithIVPrefixBytes.Skip(IVSizeInBytes).ToArray();

            plainText = await UnprotectAsync(encryptedBytes, iv, cancellationToken);
        }
        catch (Exception ex)
        {
            // Every failure here, including bad base64, a short input or a padding error, is
            // caught, so callers receive an empty string rather than an exception.
            Logger.LogError(ex, "Unprotect call failed for provided string. Returning empty string.");

            plainText = string.Empty;
        }

        return plainText;
    }
    
    protected async Task<(byte[] encryptedBytes, byte[] iv)> ProtectIvAsync(string plainText, CancellationToken cancellationToken = default)
    {
        byte[] key = await _encryptionKeyProvider.GetEncryptionKeyAsync(cancellationToken);

        byte[] iv = GetNewRandomIV();

        using (AesCryptoServiceProvider cryptoService = GetNewEncryptionService())
        {
            ICryptoTransform encrypter = cryptoService.CreateEncryptor(key, iv);

            byte[] encryptedBytes;
            using (MemoryStream memoryStream = new())
            {
                using (CryptoStream cryptoStream = new(memoryStream, encrypter, CryptoStreamMode.Write))
                {
                    using (StreamWriter streamWriter = new(cryptoStream))
                    {
                        streamWriter.Write(plainText);
                    }
                }

                // ToArray runs only after disposing the writer has flushed the CryptoStream, which
                // writes the final padded block; reading earlier would lose that block.
                encryptedBytes = memoryStream.ToArray();
            }

            return (encryptedBytes, iv);
        }
    }

    protected async Task<string> UnprotectAsync(byte[] encryptedBytes, byte[] iv, CancellationToken cancellationToken = default)
    {
        byte[] key = await _encryptionKeyProvider.GetEncryptionKeyAsync(cancellationToken);

        using AesCryptoServiceProvider cryptoService = GetNewEncryptionService();
        {
            ICryptoTransform decryptor = cryptoService.CreateDecryptor(key, iv);
            using MemoryStream memoryStream = new(encryptedBytes);
            using CryptoStream cryptoStream = new(memoryStream, decryptor, CryptoStreamMode.Read);
            using StreamReader streamReader = new(cryptoStream);
            string plainText = streamReader.ReadToEnd();
            return plainText;
        }
    }

    private static byte[] GetNewRandomIV()
    {
        using RNGCryptoServiceProvider rngCryptoServiceProvider = new();
        byte[] iv = new byte[IVSizeInBytes];
        // A new IV on each call makes equal plain texts encrypt to different outputs.
        rngCryptoServiceProvider.GetBytes(iv);
        return iv;
    }

    private static AesCryptoServiceProvider GetNewEncryptionService()
    {
        return new AesCryptoServiceProvider()
        {
            BlockSize = EncryptionBlockSize,
            KeySize = EncryptionKeySize,
            Padding = PaddingMode.PKCS7,
            Mode = CipherMode.CBC
        };
    }
}
