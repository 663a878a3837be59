/*
 * Encrypts and decrypts strings with AES under a base64-encoded key, and exchanges the results as
 * base64 text. Encrypt puts the IV that Aes.Create generated in front of the ciphertext. Decrypt
 * reads the first 16 bytes back as that IV, so the two methods only work as a pair. Both return
 * null or empty input unchanged.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace UiPath.Semantic.Activities.Services;

internal static class EncryptionManager
{
    public static string Encrypt(string toEncrypt, string encryptionKey)
    {
        if (string.IsNullOrEmpty(toEncrypt))
        {
            return toEncrypt;
        }

        var keyBytes = Convert.FromBase64String(encryptionKey);
        using Aes aes = Aes.Create();
        using var encryptor = aes.CreateEncryptor(keyBytes, aes.IV);
        using var ms = new MemoryStream();
        // Disposing the writer and the crypto stream flushes the final padded block into ms, so
        // ms.ToArray must come after this block ends.
        using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
        using (var sw = new StreamWriter(cs))
        {
            sw.Write(toEncrypt);
        }

        var iv = aes.IV;

        var encrypted = ms.ToArray();
        var combined = new byte[iv.Length + encrypted.Length];
        Buffer.BlockCopy(iv, 0, combined, 0, iv.Length);
        Buffer.BlockCopy(encrypted, 0, combined, iv.Length, encrypted.Length);
        return Convert.ToBase64String(combined);
    }

    public static string Decrypt(string toDecrypt, string encryptionKey)
    {
        if (string.IsNullOrEmpty(toDecrypt))
        {
            return toDecrypt;
        }

        var bytes = Convert.FromBase64String(toDecrypt);
        // 16 bytes is the AES block size, which matches the length of the IV that Encrypt writes
        // in front of the ciphertext.
        var iv = new byte[16];
        var cipher = new byte[bytes.Length - iv.Length];
        Buffer.BlockCopy(bytes, 0, iv, 0, iv.Length);
        Buffer.BlockCopy(bytes, iv.Length, cipher,
            dstOffset: 0, cipher.Length);
        var keyBytes = Convert.FromBase64String(encryptionKey);
        using Aes aesAlg = Aes.Create();
        using var decryptor = aesAlg.CreateDecryptor(keyBytes, iv);
        using var msDecrypt = new MemoryStream(cipher);
        using var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read);
        using var srDecrypt = new StreamReader(csDecrypt);
        return srDecrypt.ReadToEnd();
    }
}
