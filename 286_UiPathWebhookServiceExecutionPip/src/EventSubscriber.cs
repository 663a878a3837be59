/*
 * Immutable webhook target built from an id, URL, SSL flag and optional secret, where the secret
 * decides how its requests are authenticated.
 */
using System;
using UiPath.WebhookService.ExecutionPipeline.Interfaces;

namespace UiPath.WebhookService.ExecutionPipeline
{
	public sealed class EventSubscriber : IWebhookSubscriber
	{
		/// <summary>
		/// A null or malformed URL string fails in the Uri constructor, before the null checks
		/// below run.
		/// </summary>
		public EventSubscriber(string id, string url, bool insecureSsl, string secret)
			: this(id, new Uri(url), insecureSsl, secret)
		{ }

		public EventSubscriber(string id, Uri url, bool insecureSsl, string secret)
		{
			Id = id ?? throw new ArgumentNullException(nameof(id));
			Url = url ?? throw new ArgumentNullException(nameof(url));
			AllowInsecureSsl = insecureSsl;

			// With no secret, requests use the shared no-op handler instead of a signature
			// handler.
			if (string.IsNullOrEmpty(secret))
			{
				Authentication = NullAuthenticationHandler.Instance;
				return;
			}

			Authentication = new RequestSignatureAuthenticationHandler(secret);
		}

		public string Id { get; }
		public Uri Url { get; }
		public bool AllowInsecureSsl { get; }
		public IWebhookAuthenticationHandler Authentication { get; }

		public override string ToString() => Url.ToString();
	}
}
