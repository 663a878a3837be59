/*
 * Signs each request body with a keyed HMAC and puts the Base64 digest in the signature header.
 * The key is the UTF-8 bytes of the shared secret, and SHA-256 is used unless another algorithm
 * name is given. One HMAC instance serves all requests, so hashing runs under a lock.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Threading.Tasks;

using UiPath.WebhookService.ExecutionPipeline.Interfaces;

namespace UiPath.WebhookService.ExecutionPipeline
{
	public sealed class RequestSignatureAuthenticationHandler : IWebhookAuthenticationHandler
	{
		private readonly HMAC _hashAlgorithm;

		private const string RequestSignature = CustomHttpHeaders.RequestSignature;

		public RequestSignatureAuthenticationHandler(string secret) : this(secret, "HMACSHA256")
		{
		}

		public RequestSignatureAuthenticationHandler(string secret, string algorithm)
		{
			var key = System.Text.Encoding.UTF8.GetBytes(secret ?? throw new ArgumentNullException(nameof(secret)));

			this._hashAlgorithm = HMAC.Create(algorithm);
			this._hashAlgorithm.Key = key;
		}

		public async Task AuthenticateAsync(HttpRequestMessage request)
		{
			// A request without content gets no signature header.
			if (request.Content != null)
			{
				var content = await request.Content.ReadAsStreamAsync();
				byte[] hash;
				lock (this._hashAlgorithm)
				{
					hash = this._hashAlgorithm.ComputeHash(content);
				}

				request.Headers.Add(RequestSignature, Convert.ToBase64String(hash));
			}
		}
	}
}
