using System;
using UiPath.RemoteAgent.Analytics.Services;
using UiPath.RemoteAgent.Packager.Models;

namespace UiPath.RemoteAgent.Packager.Analytics;

/// <summary>
/// Adds a packaging job's details to the telemetry context.
/// </summary>
public static class PackagerAnalyticsExtensions
{
    public static IAnalyticsContextProvider WithPackagerOptions(this IAnalyticsContextProvider provider, PackagerOptions options)
    {
        provider.Properties["Command"] = options.Command;
        provider.Properties["ProjectId"] = options.ProjectId;
        provider.Properties["MasterJobId"] = options.MasterJobId.ToString();
        return provider;
    }

    public static IAnalyticsContextProvider WithProtocolVersion(this IAnalyticsContextProvider provider, Version protocolVersion)
    {
        provider.Properties["ProtocolVersion"] = protocolVersion?.ToString();
        return provider;
    }

    public static IAnalyticsContextProvider WitResult(this IAnalyticsContextProvider provider, PackJobResult result)
    {
        provider.Properties["ErrorCode"] = result?.ErrorCode.ToString();
        return provider;
    }
}
