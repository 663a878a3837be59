using System;
using System.Collections.Generic;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.WebAPI.Telemetry;

/// <summary>
/// The properties that every telemetry item of the hub carries: the configured static properties,
/// the installation id, and the tenant and organization of the operation, under the Cloud-prefixed
/// names when platform integration is on (the names the business events use).
/// </summary>
public static class TelemetryHelper
{
    public static void PopulateTelemetryProerties(
        IDictionary<string, string> properties,
        TmhTelemetryConfiguration telemetryConfiguration,
        PlatformConfiguration platformConfiguration,
        OperationContext operationContext,
        Guid installationId)
    {
        if (telemetryConfiguration?.StaticProperties is not null)
        {
            foreach (var (key, value) in telemetryConfiguration.StaticProperties)
            {
                properties[key] = value;
            }
        }

        properties["InstallationId"] = installationId.ToString();

        if (operationContext is null)
        {
            return;
        }

        var prefix = platformConfiguration?.IsPlatformIntegrationEnabled() == true ? "Cloud" : string.Empty;
        SetIfPresent(properties, prefix + "TenantId", operationContext.TenantKey?.ToString());
        SetIfPresent(properties, prefix + "TenantName", operationContext.TenantName);
        SetIfPresent(properties, prefix + "OrganizationId", operationContext.AccountKey?.ToString());
        SetIfPresent(properties, prefix + "OrganizationName", operationContext.AccountName);
    }

    private static void SetIfPresent(IDictionary<string, string> properties, string key, string value)
    {
        if (!string.IsNullOrEmpty(value))
        {
            properties[key] = value;
        }
    }
}
