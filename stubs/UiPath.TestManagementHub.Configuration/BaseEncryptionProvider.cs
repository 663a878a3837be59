// Stand-in for the maker's settings-encryption library: the providers that encrypt and decrypt one
// secret value of a settings file. Written from part 217's callers only.
using System;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.DataProtection;
using UiPath.TestManagementHub.Configuration.Configuration;

namespace UiPath.TestManagementHub.Configuration.Encryption
{
    public abstract class BaseEncryptionProvider
    {
        /// <summary>
        /// The state that a settings file encrypted by this provider is marked with.
        /// </summary>
        public abstract EncryptionType EncryptionType { get; }

        public abstract string Encrypt(string plainText);

        public abstract string Decrypt(string cipherText);
    }

    /// <summary>
    /// Encrypts with a key that the program carries itself (AES, a new IV per value, stored before
    /// the cipher text in Base64): it hides values from a reader of the file, not from the program.
    /// </summary>
    public class SelfEncryptionProvider : BaseEncryptionProvider
    {
        private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("UiPath.TestManagementHub.Configuration.SelfEncryption"));

        public override EncryptionType EncryptionType => EncryptionType.SelfEncrypted;

        public override string Encrypt(string plainText)
        {
            using var aes = Aes.Create();
            aes.Key = Key;
            aes.GenerateIV();
            var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);
            var result = new byte[aes.IV.Length + cipher.Length];
            aes.IV.CopyTo(result, 0);
            cipher.CopyTo(result, aes.IV.Length);
            return Convert.ToBase64String(result);
        }

        public override string Decrypt(string cipherText)
        {
            var data = Convert.FromBase64String(cipherText);
            using var aes = Aes.Create();
            aes.Key = Key;
            var iv = data.AsSpan(0, aes.BlockSize / 8).ToArray();
            var plain = aes.DecryptCbc(data.AsSpan(iv.Length).ToArray(), iv);
            return Encoding.UTF8.GetString(plain);
        }
    }

    /// <summary>
    /// Protection bound to this machine's key ring: the framework's data protection with its
    /// default key store (on Windows the keys are themselves protected with DPAPI).
    /// </summary>
    public class DpapiMachineEncryptionProvider : BaseEncryptionProvider
    {
        private readonly IDataProtector _protector = DataProtectionProvider.Create("UiPath.TestManagementHub.Configuration")
            .CreateProtector("UiPath.TestManagementHub.Configuration.AppSettings");

        public override EncryptionType EncryptionType => EncryptionType.DpapiMachine;

        public override string Encrypt(string plainText) => _protector.Protect(plainText);

        public override string Decrypt(string cipherText) => _protector.Unprotect(cipherText);
    }
}
