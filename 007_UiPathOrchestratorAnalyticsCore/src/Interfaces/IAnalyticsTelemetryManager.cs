/*
 * The single entry point the telemetry job awaits on each run.
 */
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Analytics.Core.Interfaces
{
    public interface IAnalyticsTelemetryManager
    {
        Task CollectAndEmitSisenseTelemetryAsync();
    }
}
