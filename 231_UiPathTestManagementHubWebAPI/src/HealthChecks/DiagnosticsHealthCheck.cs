/*
 * Runs a fresh DiagnosticsEventListener for each check and waits until counters arrive or the wait
 * ends. It always reports Healthy, with the collected counters copied into the result's data.
 * Disposing the listener ends its event subscriptions.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Diagnostics.HealthChecks;

namespace UiPath.TestManagementHub.WebAPI.HealthChecks;

/// <summary>
///  Health for Diagnostics
/// </summary>
public class DiagnosticsHealthCheck : IHealthCheck
{
    /// <summary>
    /// Status based on Diagnostics API.
    /// </summary>
    public async Task<HealthCheckResult> CheckHealthAsync(HealthCheckContext context, CancellationToken cancellationToken = default)
    {
        using DiagnosticsEventListener diagnostics = new();
        await diagnostics.WaitForDataAsync(cancellationToken);

        return new HealthCheckResult(HealthStatus.Healthy, data: diagnostics.CollectedData.ToDictionary(k => k.Key, k => (object)k.Value));
    }
}
