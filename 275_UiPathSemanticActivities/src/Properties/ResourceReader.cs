/*
 * Decrypts a comma-separated list of decimal byte values with the RSA key loaded from
 * FunctionalResources.ppk, using OAEP padding (the true argument), and decodes the plaintext as
 * UTF-16 text.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace UiPath.Semantic.Activities.Properties
{
    internal static class ResourceReader
    {
        internal static string ReadString(string data)
        {
            using (var rsa = new RSACryptoServiceProvider())
            {
                var dataArray = data.Split(new char[] { ',' });
                var dataByte = new byte[dataArray.Length];
                for (var i = 0; i < dataArray.Length; i++)
                {
                    // Each item must parse as a number from 0 to 255, or Convert.ToByte throws.
                    dataByte[i] = Convert.ToByte(dataArray[i]);
                }

                rsa.FromXmlString(FunctionalResources.ppk);
                var decryptedByte = rsa.Decrypt(dataByte, true);
                return Encoding.Unicode.GetString(decryptedByte);
            }
        }
    }
}
