/*
 * Contract that collects business metrics for a single given day, asynchronously.
 */
using System;
using System.Threading.Tasks;

namespace UiPath.TestManagementHub.WebAPI.Telemetry.BusinessTelemetry
{
    public interface IBusinessMetricsGatherer
    {
        Task GatherMetricsAsync(DateTime dayOfMetrics);
    }
}
