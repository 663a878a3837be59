/*
 * Applies webhook settings at startup, only when webhooks are enabled. Numeric limits and retry
 * intervals come from the appSettings section, and the user agent gets the application version.
 * Assembly event types are registered through a filter that hides feature-gated events, and custom
 * events are declared but marked not subscribable.
 */
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Orchestrator.Application.Configuration;
using UiPath.Orchestrator.Application.Dto.Events;
using UiPath.Orchestrator.Core.Helpers;
using UiPath.Orchestrator.Core.FeatureFlags;
using UiPath.Orchestrator.Webhooks;

namespace UiPath.Orchestrator.Application.Webhooks;

internal static class WebhooksConfig
{
    private static readonly HashSet<Type> TasksEvents = new HashSet<Type>
    {
        typeof(TaskCreatedEventDto),
        typeof(TaskAssignmentChangedEventDto),
        typeof(TaskCompletedEventDto)
    };

    public static void Configure(UiPathWebhooksConfig cfg, IConfiguration configuration)
    {
        if (!cfg.Enabled)
            return;

        SetConfigurationOptions(cfg, configuration);

        // Override the HTTP Client UserAgent to include the App version
        cfg.HttpClientUserAgent += "-" + VersionConfig.ApplicationVersion;

        // Feature options are read once here and captured by the filter lambda, so the scan uses
        // their values at configure time.
        FeatureOptions featureOptions = new ConfigureOptions(configuration).Get<FeatureOptions>();
        cfg.ScanAssemblyEvents(typeof(WebhooksConfig).Assembly, type => FilterEvents(type, featureOptions));

        cfg.Event<CustomEventDto>(e =>
        {
            e.NotSubscribable();
        });
    }

    /// <summary>
    /// Task events are offered only when the tasks module is enabled, and job-suspended events only
    /// when long running is enabled; every other event type is kept.
    /// </summary>
    private static bool FilterEvents(Type eventType, FeatureOptions featureOptions)
    {
        if (TasksEvents.Contains(eventType))
            return featureOptions.TasksModuleEnabled;

        if (eventType == typeof(JobSuspendedEventDto))
            return featureOptions.LongRunningEnabled;

        return true;
    }

    /// <summary>
    /// Each setting changes only when it is present and parses as an integer; otherwise the
    /// existing value in cfg stays. The request timeout is given in seconds.
    /// </summary>
    private static void SetConfigurationOptions(UiPathWebhooksConfig cfg, IConfiguration configuration)
    {
        IConfigurationSection webhooksConfiguration = configuration.GetSection("appSettings");

        if (int.TryParse(webhooksConfiguration.GetValue<string>("Webhooks.MaxWorkerCount"), out int maxWorkerCount))
            cfg.MaxWorkerCount = maxWorkerCount;

        // Request timeout
        if (int.TryParse(webhooksConfiguration.GetValue<string>("Webhooks.Requests.Timeout"), out int requestTimeoutValue))
            cfg.RequestLimits.RequestTimeout = TimeSpan.FromSeconds(requestTimeoutValue);

        // Max payload size
        if (int.TryParse(webhooksConfiguration.GetValue<string>("Webhooks.Quotas.MaxPayloadSize"), out int maxPayloadSize))
            cfg.RequestLimits.MaxPayloadSize = maxPayloadSize;

        // Max parallel requests
        if (int.TryParse(webhooksConfiguration.GetValue<string>("Webhooks.Quotas.MaxParallelRequests"), out int maxParallelRequests))
            cfg.RequestLimits.MaxParallelRequests = maxParallelRequests;

        // Retry After
        string retryAfter = webhooksConfiguration.GetValue<string>("Webhooks.Requests.RetryAfter");
        // Retry intervals may be separated by comma, semicolon, slash or colon, and empty pieces
        // are dropped: "10,30;60" gives 10, 30 and 60 seconds.
        if (!string.IsNullOrEmpty(retryAfter) && TryParseIntervals(retryAfter.Split(new[] { ',', ';', '/', ':' }, StringSplitOptions.RemoveEmptyEntries), out List<TimeSpan> intervals))
            cfg.RequestLimits.RetryAfter = intervals;
    }

    /// <summary>
    /// All or nothing: one non-integer piece, as in "10,x", returns false, and the caller leaves
    /// RetryAfter unchanged.
    /// </summary>
    private static bool TryParseIntervals(string[] values, out List<TimeSpan> intervals)
    {
        intervals = new List<TimeSpan>(values.Length);
        foreach (string intervalValue in values)
        {
            if (!int.TryParse(intervalValue, out int seconds))
                return false;

            intervals.Add(TimeSpan.FromSeconds(seconds));
        }

        return true;
    }
}
