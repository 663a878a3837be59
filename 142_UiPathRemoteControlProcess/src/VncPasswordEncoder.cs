/*
 * Produces an 8-byte RFB-style password by DES-encrypting the password, fitted to one block, under
 * a fixed key. Each key byte has its bit order mirrored first.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace UiPath.RemoteControl.Process
{
    internal static class VncPasswordEncoder
    {
        internal static byte[] GetRfbEncodedPassword(string password)
        {
            byte ReverseBits(byte cn)
            {
                // Multiply-and-mask trick that mirrors the bits of a byte, e.g. 0x01 becomes 0x80.
                return (byte)((((cn * 0x80200802ul) & 0x0884422110ul) * 0x0101010101ul) >> 32);
            }

            try
            {
                using var des = DES.Create();
                des.Mode = CipherMode.ECB;

                byte[] key = {1, 2, 3, 4, 5, 6, 7, 8};
                des.Key = key.Select(ReverseBits).ToArray();
                des.IV = new byte[8];
                // ECB with no padding encrypts exactly one 8-byte block, so the input must be
                // exactly 8 bytes and the output is 8 bytes.
                des.Padding = PaddingMode.None;

                using var outputStream = new MemoryStream();
                using (var encryptor = des.CreateEncryptor())
                using (var cryptoStream = new CryptoStream(outputStream, encryptor, CryptoStreamMode.Write))
                {
                    // Characters outside ASCII become '?'. Longer passwords are cut to 8 bytes and
                    // shorter ones are zero-filled, e.g. "abc" becomes 61 62 63 followed by five
                    // zero bytes.
                    var passwordBytes = Encoding.ASCII.GetBytes(password);
                    if (passwordBytes.Length > 8)
                    {
                        passwordBytes = passwordBytes.Take(8).ToArray();
                    }
                    else if (passwordBytes.Length < 8)
                    {
                        passwordBytes = passwordBytes.Concat(System.Linq.Enumerable.Repeat<byte>(0, 8 - passwordBytes.Length)).ToArray();
                    }

                    cryptoStream.Write(passwordBytes, 0, passwordBytes.Length);
                }
                // Read only after the crypto stream is disposed, because disposing flushes the
                // final block.
                return outputStream.ToArray();
            }
            catch (CryptographicException ex)
            {
                // Logs the message, then rethrows the original exception unchanged.
                System.Console.WriteLine("Failed to encrypt password: {0}", ex.Message);
                throw;
            }
        }
    }
}
