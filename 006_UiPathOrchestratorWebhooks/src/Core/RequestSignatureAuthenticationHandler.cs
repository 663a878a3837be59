using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Webhooks.Core
{
    /// <summary>
    /// <see cref="IWebhookAuthenticationHandler"/> implementation that signs the request content with HMAC-SHA256 secret key.
    /// </summary>
    public sealed class RequestSignatureAuthenticationHandler : IWebhookAuthenticationHandler
    {
        /// <summary>
        /// HMAC instances are not thread-safe, so every request for the subscriber takes a lock
        /// on this shared instance while hashing.
        /// </summary>
        private readonly HMAC _hashAlgorithm;

        /// <inheritdoc cref="RequestSignatureAuthenticationHandler(string, string)"/>
        public RequestSignatureAuthenticationHandler(string secret)
            : this(secret, "HMACSHA256")
        {
        }

        /// <summary>
        /// Creates a new <see cref="RequestSignatureAuthenticationHandler"/> instance.
        /// </summary>
        /// <param name="secret">The secret used to sign the request content.</param>
        /// <param name="algorithm">The hashing algorithm to use (i.e. <c>HMACSHA256</c>).</param>
        public RequestSignatureAuthenticationHandler(string secret, string algorithm)
        {
            var secretBytes = Encoding.UTF8.GetBytes(secret ?? throw new ArgumentNullException(nameof(secret)));
            // The algorithm name is passed to HMAC.Create, so an unknown name fails here when the
            // handler is created.
            _hashAlgorithm = HMAC.Create(algorithm);
            _hashAlgorithm.Key = secretBytes;
        }

        /// <inheritdoc/>
        public async Task AuthenticateAsync(HttpRequestMessage request)
        {
            if (request.Content is not null)
            {
                var requestStream = await request.Content.ReadAsStreamAsync();
                // Signs the exact body bytes; a request without content gets no signature header.
                byte[] signature;
                lock (_hashAlgorithm)
                {
                    signature = _hashAlgorithm.ComputeHash(requestStream);
                }
                request.Headers.Add("X-UIPATH-Signature", Convert.ToBase64String(signature));
            }
        }
    }
}
