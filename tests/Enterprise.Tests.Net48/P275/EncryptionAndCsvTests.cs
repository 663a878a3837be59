extern alias P084;

using System;
using System.Security.Cryptography;
using P084::UiPath.Semantic.Activities.Services;
using Xunit;

namespace Enterprise.Tests.P275
{
    public class EncryptionAndCsvTests
    {
        private static readonly string Key = Convert.ToBase64String(new byte[32]);

        [Fact]
        public void EncryptionManager_RoundTripsWithAFreshIvEachTimeAndRefusesAnotherKey()
        {
            var first = EncryptionManager.Encrypt("token cache", Key);
            var second = EncryptionManager.Encrypt("token cache", Key);

            Assert.NotEqual(first, second);
            Assert.Equal("token cache", EncryptionManager.Decrypt(first, Key));
            Assert.Equal("", EncryptionManager.Encrypt("", Key));
            Assert.Null(EncryptionManager.Decrypt(null, Key));
            var otherKey = new byte[32];
            otherKey[0] = 1;
            Assert.NotEqual("token cache", TryDecrypt(first, Convert.ToBase64String(otherKey)));
            // Shorter than the IV: the cipher's length is negative (an overflow, or out of memory under Mono).
            Assert.ThrowsAny<SystemException>(() => EncryptionManager.Decrypt(Convert.ToBase64String(new byte[4]), Key));
        }

        private static string TryDecrypt(string text, string key)
        {
            try
            {
                return EncryptionManager.Decrypt(text, key);
            }
            catch (CryptographicException)
            {
                return null;
            }
        }

        [Fact]
        public void CsvData_ReadsQuotedFieldsAndComparesTablesByShape()
        {
            var data = CsvData.ReadFromString("name,city\n\"Doe, John\",Paris\n");

            Assert.Equal(new[] { "Doe, John", "Paris" }, data.Lines[1]);
            Assert.Equal(2, data.ColumnCount);
            Assert.Equal(data, CsvData.ReadFromString("abcd,efgh\n\"Roe, Jane\",Lyons\n"));
            Assert.NotEqual(data, CsvData.ReadFromString("name,city\nDoe,Paris\n"));
            Assert.NotEqual(data, CsvData.ReadFromString("name,city\n"));
        }
    }
}
