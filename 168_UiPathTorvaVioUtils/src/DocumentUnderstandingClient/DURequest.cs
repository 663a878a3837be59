/*
 * JSON body for a licensing or handwriting call, tagged with a fresh random nonce that the
 * response signature must cover.
 */
using Newtonsoft.Json;
using System;
using System.Security.Cryptography;

namespace UiPath.TorvaVio.Utils.DocumentUnderstandingClient
{
    internal class DURequest : IDURequestWithNonce
    {
        [JsonProperty("product")]
        public string Product { get; set; }

        [JsonProperty("page_count")]
        public int PageCount { get; set; }

        [JsonProperty("handwriting")]
        public HandwritingRequest Handwriting { get; set; }

        [JsonProperty("nonce")]
        public string Nonce { get; private set; }

        public DURequest(string product, int pageCount)
        {
            Product = product;
            PageCount = pageCount;
            Nonce = GenerateNonce();
        }

        private string GenerateNonce()
        {
            // Twenty bytes from a cryptographic generator encode to a 28-character Base64 string,
            // so each request instance gets its own unpredictable nonce.
            byte[] random = new byte[20];
            using (var rnd = RandomNumberGenerator.Create())
            {
                rnd.GetBytes(random);
            }
            return Convert.ToBase64String(random);
        }
    }
}
