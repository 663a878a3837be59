/*
 * Immutable subscriber record: an id, a callback URL, a flag to skip certificate checks, and an
 * authentication handler chosen once from the secret.
 */
using System;
using UiPath.Orchestrator.Webhooks.Core;

namespace UiPath.Orchestrator.Webhooks;

public sealed class EventSubscriber : IWebhook
{
    /// <summary>
    /// Constructs a new instance of EventSubscriber.
    /// </summary>
    /// <param name="id">The subscription id.</param>
    /// <param name="url">The callback url.</param>
    /// <param name="insecureSsl">If set to true, disable validation of SSL certificate.</param>
    /// <param name="secret">The secret used to create a signature header for callbacks if specified, otherwise
    /// no signature is sent with each request.</param>
    public EventSubscriber(string id, string url, bool insecureSsl, string secret)
        : this(id, new Uri(url), insecureSsl, secret)
    {
    }
    /// <summary>
    /// A null id or url throws ArgumentNullException. A null or empty secret selects the shared
    /// NullAuthenticationHandler; any other secret gets its own
    /// RequestSignatureAuthenticationHandler.
    /// </summary>
    public EventSubscriber(string id, Uri url, bool insecureSsl, string secret)
    {
        Id = id ?? throw new ArgumentNullException(nameof(id));
        Url = url ?? throw new ArgumentNullException(nameof(url));
        AllowInsecureSsl = insecureSsl;
        Authentication = string.IsNullOrEmpty(secret)
            ? NullAuthenticationHandler.Instance
            : new RequestSignatureAuthenticationHandler(secret);
    }
    public string Id { get; }
    public Uri Url { get; }
    public bool AllowInsecureSsl { get; }
    public IWebhookAuthenticationHandler Authentication { get; }
    /// <summary>
    /// Returns just the URL, so logs that print a subscriber show where it points.
    /// </summary>
    public override string ToString() => Url.ToString();
}
