/*
 * A webhook target: its id, URL, SSL leniency and authentication handler.
 */
using System;

using UiPath.Orchestrator.Webhooks.Core;

namespace UiPath.Orchestrator.Webhooks
{
    public interface IWebhook
    {
        string Id { get; }

        Uri Url { get; }

        bool AllowInsecureSsl { get; }

        IWebhookAuthenticationHandler Authentication { get; }
    }
}
