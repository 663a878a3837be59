/*
 * Encrypts and decrypts strings with AES, using a Base64-encoded key. Encryption takes a fresh
 * random IV on each call and returns Base64 of the IV followed by the ciphertext. Decryption
 * splits that blob back into its parts, so the two methods must be used as a pair with the same
 * key. Null and empty strings pass through unchanged in both directions.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace UiPath.Platform.Partition.Move.Workflow.Utils;

public static class EncryptionManager
{
    public static string EncryptString(string text, string encryptionKey)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }

        // The decoded key must be 16, 24 or 32 bytes long, otherwise CreateEncryptor throws.
        byte[] key = Convert.FromBase64String(encryptionKey);

        using Aes aes = Aes.Create();
        using ICryptoTransform encryptor = aes.CreateEncryptor(key, aes.IV);
        using MemoryStream ms = new ();
        // Disposing the writer and the CryptoStream flushes the final padded block into ms.
        // Reading ms before this block ends would lose that block.
        using (CryptoStream cs = new (ms, encryptor, CryptoStreamMode.Write))
        using (StreamWriter writer = new (cs))
        {
            writer.Write(text);
        }

        byte[] iv = aes.IV;
        byte[] cipherBytes = ms.ToArray();
        byte[] combinedIvCt = new byte[iv.Length + cipherBytes.Length];

        Buffer.BlockCopy(iv, 0, combinedIvCt, 0, iv.Length);
        Buffer.BlockCopy(cipherBytes, 0, combinedIvCt, iv.Length, cipherBytes.Length);

        return Convert.ToBase64String(combinedIvCt);
    }

    public static string DecryptString(string cipherText, string encryptionKey)
    {
        if (string.IsNullOrEmpty(cipherText))
        {
            return cipherText;
        }

        byte[] combinedIvCt = Convert.FromBase64String(cipherText);
        // Sixteen bytes is the AES block size, which is the IV length EncryptString puts in front.
        // A decoded input shorter than this gives a negative array size and throws.
        byte[] iv = new byte[16];
        byte[] cipherBytes = new byte[combinedIvCt.Length - iv.Length];

        Buffer.BlockCopy(combinedIvCt, 0, iv, 0, iv.Length);
        Buffer.BlockCopy(combinedIvCt, iv.Length, cipherBytes, 0, combinedIvCt.Length - iv.Length);

        byte[] key = Convert.FromBase64String(encryptionKey);

        using Aes aes = Aes.Create();
        using ICryptoTransform decryptor = aes.CreateDecryptor(key, iv);
        using MemoryStream ms = new (cipherBytes);
        using CryptoStream cs = new (ms, decryptor, CryptoStreamMode.Read);
        using StreamReader reader = new (cs);
        return reader.ReadToEnd();
    }
}
