/*
 * Tunable limits for webhook delivery. RequestTimeout becomes the HttpClient timeout in the client
 * factory. RetryAfter by default allows three retries: one immediately, one after 15 seconds and
 * one after 60. MaxPayloadSize defaults to 1048576 bytes. MaxParallelRequests scales with
 * processor count, so an 8-core host allows 800.
 */
using System;
using System.Collections.Generic;

namespace UiPath.Orchestrator.Webhooks;

public sealed class WebhookRequestLimits
{
    /// <summary>
    ///    Maximum time to allow an HTTP request to last including retries.
    /// </summary>
    public TimeSpan RequestTimeout { get; set; } = TimeSpan.FromSeconds(15);

    /// <summary>
    ///    Defines retry intervals after failed attempts. Allows null or empty sequence
    ///    to opt-out of automatic retries.
    /// </summary>
    public IEnumerable<TimeSpan> RetryAfter { get; set; } = new []
    {
        TimeSpan.Zero,
        TimeSpan.FromSeconds(15),
        TimeSpan.FromSeconds(60),
    };

    /// <summary>
    ///    Maximum allowed payload size in bytes for a webhook request.
    /// </summary>
    public int MaxPayloadSize { get; set; } = 1048576;
    
    /// <summary>
    ///    Max number of unsuccessful attempts to send a webhook request. By default tenant will be
    ///    disabled for webhooks after this limit is reached.
    /// </summary>
    public int MaxFailedRequests { get; set; } = 100;

    /// <summary>
    ///    Indicates the max number of webhook requests (outstanding on Orchestrator) at any given moment.
    /// </summary>
    public int MaxParallelRequests { get; set; } = 100 * Environment.ProcessorCount;
    
    /// <summary>
    ///    Max number of webhook requests to queue before back-pressure is applied, i.e. events will
    ///    be ignored. Value of zero disables this limit. May be changed while processing.
    /// </summary>
    public int MaxQueuedRequests { get; set; } = 1000;
}
