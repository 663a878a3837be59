/*
 * Record of one webhook delivery: the target, the outgoing request, and the response, outcome and
 * exception, which only this assembly can set.
 */
using System;
using System.Net.Http;

namespace UiPath.Orchestrator.Webhooks;

/// <summary>
///    Represents a webhook delivery HTTP request.
/// </summary>
public class WebhookRequest
{
    /// <summary>
    /// Response, Outcome and Exception start unset and are assigned later, once the request has
    /// run.
    /// </summary>
    internal WebhookRequest(IWebhook webhook, HttpRequestMessage request)
    {
        Webhook = webhook;
        Request = request;
    }

    public IWebhook Webhook { get; internal set; }
    public HttpRequestMessage Request { get; internal set; }
    public HttpResponseMessage Response { get; internal set; }
    public WebhookRequestOutcome Outcome { get; internal set; }
    public Exception Exception { get; internal set; }
}
