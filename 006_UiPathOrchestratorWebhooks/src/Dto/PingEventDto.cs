/*
 * Ping event aimed at a single webhook. Its target travels with the object but stays out of the
 * serialized JSON, and Type is always "ping".
 */
using System;
using Newtonsoft.Json;
using UiPath.Orchestrator.Webhooks.Core;

namespace UiPath.Orchestrator.Webhooks.Dto;

public sealed class PingEventDto : WebhookEventDto, ITargetedPayload
{
    private readonly IWebhook _target;

    public PingEventDto(IWebhook target)
    {
        _target = target ?? throw new ArgumentNullException(nameof(target));
        Type = "ping";
    }
    
    /// <summary>
    /// The URL string doubles as the subscriber id. The subscriber gets certificate validation and
    /// no secret, so NullAuthenticationHandler is used.
    /// </summary>
    public PingEventDto(Uri url) : this(new EventSubscriber(url.ToString(), url, insecureSsl: false, null))
    {
    }

    public PingEventDto(string url) : this(new Uri(url))
    {
    }

    [JsonIgnore]
    IWebhook ITargetedPayload.Target => _target;
}
