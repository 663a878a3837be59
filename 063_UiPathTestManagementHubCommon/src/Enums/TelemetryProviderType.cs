/*
 * Telemetry backends numbered from 1; zero, the default, names no member.
 */
namespace UiPath.TestManagementHub.Common.Enums;

public enum TelemetryProviderType
{
    NewRelic = 1,

    AppInsights = 2,
}
