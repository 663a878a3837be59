/*
 * Registers the two typed HttpClients with their primary handlers. The default client validates
 * server certificates normally; the unsecure one accepts any certificate. Both clients follow at
 * most two redirects and keep no cookies.
 */
using System;
using System.Net.Http;
using System.Security.Authentication;

using Microsoft.Extensions.DependencyInjection;

namespace UiPath.WebhookService.ExecutionPipeline
{
	public static class WebhookServiceHttpClientExtension
	{
		/// <summary>
		/// Setup secure by default webhook sender http client.
		/// Any SSL errors will result in errors an scheduling retries.
		/// </summary>
		public static void SetupDefaultHttpClient(this IServiceCollection services)
		{
			services
				.AddHttpClient<DefaultHttpClient>()
				.ConfigurePrimaryHttpMessageHandler(() => GetHttpClientHandler(false));
		}

		/// <summary>
		/// Setup non-secure (allows invalid SSL certificates, eg. self-signed or expired ones) webhook sender http client.
		/// </summary>
		public static void SetupUnsecureHttpClient(this IServiceCollection services)
		{
			services
				.AddHttpClient<UnsecureHttpClient>()
				.ConfigurePrimaryHttpMessageHandler(() => GetHttpClientHandler(true));
		}

		private static HttpClientHandler GetHttpClientHandler(bool unsecureSSL)
		{
			var httpClientHandler = new HttpClientHandler
			{
				AllowAutoRedirect = true,
				MaxAutomaticRedirections = 2,
				UseCookies = false,
			};

			if (unsecureSSL)
			{
				// Returning true for every certificate ignores all validation errors, including
				// expired, self-signed and name-mismatched certificates.
				httpClientHandler.ServerCertificateCustomValidationCallback = (req, cert, chain, errors) => true;
			}

			// On runtimes where setting SslProtocols throws PlatformNotSupportedException, the
			// error is swallowed and the handler keeps its default protocols.
			try
			{
				// up-to TLS 1.2 on framework
				httpClientHandler.SslProtocols = SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12;
			}
			catch (PlatformNotSupportedException)
			{
			}

			return httpClientHandler;
		}
	}
}
