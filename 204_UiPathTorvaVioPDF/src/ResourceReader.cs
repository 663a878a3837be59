/*
 * Decrypts a resource string given as comma-separated decimal byte values. Each value is parsed to
 * a byte, the bytes are RSA-decrypted with OAEP padding using the key held in the ppk resource,
 * and the result is read as UTF-16 text. A value outside 0–255 makes Convert.ToByte throw
 * OverflowException.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using ResourcesPdf = UiPath.TorvaVio.PDF.Properties.Resources;

namespace UiPath.TorvaVio.PDF
{
    internal static class ResourceReader
    {
        internal static string ReadString(string data)
        {
            using (var cryptoKeyProvider = new RSACryptoServiceProvider())
            {
                var dataSplit = data.Split(',');
                var dataBytes = new byte[dataSplit.Length];
                for (int i = 0; i < dataSplit.Length; i++)
                {
                    dataBytes[i] = Convert.ToByte(dataSplit[i]);
                }
                cryptoKeyProvider.FromXmlString(ResourcesPdf.ppk);
                var stringBytes = cryptoKeyProvider.Decrypt(dataBytes, true);
                return Encoding.Unicode.GetString(stringBytes);
            }
        }
    }
}
