/*
 * Decrypts a comma-separated list of decimal byte values with OAEP padding, using an RSA key
 * loaded from embedded XML. The plaintext is returned as UTF-16 text.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace UiPath.PDF.Properties
{
    internal class ResourceReader
    {
        internal static string ReadString(string data)
        {
            using (var rsaCsp = new RSACryptoServiceProvider())
            {
                var values = data.Split(',');
                var data1 = new byte[values.Length];
                for (var i = 0; i < values.Length; ++i)
                    data1[i] = Convert.ToByte(values[i]);
                rsaCsp.FromXmlString(FunctionalResources.ppk);
                var decrypt = rsaCsp.Decrypt(data1, true);
                return Encoding.Unicode.GetString(decrypt);
            }
        }
    }
}
