/*
 * Holds a thread-safe last-in-first-out stack of TenantInfo records. Each record carries a
 * tenant's keys, its solutions URL, a gateway flag and a bypass value, all passed in through the
 * positional constructor.
 */
using System;
using System.Collections.Concurrent;

namespace UiPath.ResourceBuilder.Services;

public class TenantRequests
{
    public ConcurrentStack<TenantInfo> Requests { get; set; } = new();
}

public record TenantInfo(Guid tenantKey, Guid accountKey, string automationSolutionsUrl, bool gatewayIntegrationEnabled, string ipRangeBypassSecret)
{
    public Guid TenantKey { get; init; } = tenantKey;

    public Guid AccountKey { get; init; } = accountKey;

    public string AutomationSolutionsUrl { get; init; } = automationSolutionsUrl;

    public bool GatewayIntegrationEnabled { get; init; } = gatewayIntegrationEnabled;

    public string IpRangeBypassSecret { get; init; } = ipRangeBypassSecret;
}
