/*
 * Telemetry filtering is on in integrated mode or when IsStandaloneWithOrgTenant holds. A null
 * service gives false instead of throwing.
 */
using UiPath.ClipboardAI.Services.Contracts;

namespace UiPath.ClipboardAI.Extensions;

internal static class IOperationModeServiceExtensions
{
    public static bool IsTelemetryFilteringEnabled(this IOperationModeService service)
    {
        return service != null && (service.IsIntegrated || service.IsStandaloneWithOrgTenant);
    }
}
