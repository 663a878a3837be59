using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Orchestrator.Analytics.Core.Interfaces;
using UiPath.Orchestrator.Core.Services;
using UiPath.Orchestrator.Telemetry.Abstractions;

namespace UiPath.Orchestrator.Analytics.Core.Services
{
    /// <summary>
    /// Emits one telemetry event per cube of the reporting server: the cube, its server, the
    /// number of entries in its recent build log and the size of its latest build.
    /// </summary>
    public class AnalyticsTelemetryManager : DomainServiceBase, IAnalyticsTelemetryManager
    {
        private readonly ISiSenseClient _siSenseClient;
        private readonly ITelemetryProvider _telemetryProvider;

        public AnalyticsTelemetryManager(ISiSenseClient siSenseClient, ITelemetryProvider telemetryProvider)
        {
            _siSenseClient = siSenseClient;
            _telemetryProvider = telemetryProvider;
        }

        public async Task CollectAndEmitSisenseTelemetryAsync()
        {
            foreach (var elasticube in await _siSenseClient.GetElasticubesAsync())
            {
                var buildLogs = await _siSenseClient.GetBuildLogAsync(elasticube.Oid) ?? new Model.SiSense.Responses.GetBuildLogResponse[0];
                var properties = new Dictionary<string, string>
                {
                    { "Elasticube.Oid", elasticube.Oid },
                    { "Elasticube.Title", elasticube.Title },
                    { "Elasticube.Server", elasticube.Server },
                };
                var metrics = new Dictionary<string, double> { { "Elasticube.BuildLog.Count", buildLogs.Length } };

                // The log holds the latest builds last.
                var lastSize = buildLogs.LastOrDefault(log => log.TypeValue?.PhysicalSize != null)?.TypeValue.PhysicalSize;
                if (lastSize.HasValue)
                {
                    metrics.Add("Elasticube.PhysicalSize", lastSize.Value);
                }

                _telemetryProvider.TrackEvent("Insights.SisenseTelemetry", properties, metrics);
            }
        }
    }
}
