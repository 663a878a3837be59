/*
 * Supplies defect KPIs for WebHook connections by sending a defect.kpi event to the connection's
 * payload URL and reading the reply back as KPI figures. A missing connection, a connection not
 * flagged as supporting defect stats, an empty reply and a call that throws all give a null KPI
 * object, which is still passed to the DTO conversion.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;
using UiPath.TestManagementHub.WebHook.Connector.Abstractions.DTOs;
using UiPath.TestManagementHub.WebHook.Connector.Abstractions.Commands;

namespace UiPath.TestManagementHub.WebHook.Connector.Services.Impl;

public class WebHookDefectKpiService : IDefectKPIService
{
    private readonly IWebHookConnectionService _connectionService;
    private readonly IWebHookInvocationService _webHookInvocationService;
    private readonly ILogger<WebHookDefectKpiService> _logger;

    public WebHookDefectKpiService(
        ILogger<WebHookDefectKpiService> logger,
        IWebHookConnectionService connectionService,
        IWebHookInvocationService webHookInvocationService)
    {
        _logger = logger;
        _connectionService = connectionService;
        _webHookInvocationService = webHookInvocationService;
    }

    public string ConnectorType => "WebHook";

    public async Task<KPIConnectorDefectsDto> GetDefectKPIsAsync(Guid connectionId)
    {
        var connection = await _connectionService.GetByIdAsync(connectionId);
        // A null connection or a false SupportsDefectStats flag skips the webhook call and passes
        // null on.
        var webHookDefectKpis = (connection?.SupportsDefectStats ?? false) ? await QueryDefectStats(connection) : null;
        return webHookDefectKpis.ToKPIConnectorDefectsDto();
    }

    private async Task<WebHookDefectKPIsDto?> QueryDefectStats(WebHookConnectionDto connection)
    {
        try
        {
            // The KPI DTO doubles as the outgoing event with only Type set; the invocation service
            // fills in the remaining event fields.
            var kpiRequest = new WebHookDefectKPIsDto { Type = "defect.kpi" };
            var kpiResult = await _webHookInvocationService.InvokeWebHookAsync(connection, kpiRequest);
            // The null-conditional call turns an empty reply into null rather than an exception.
            var kpi = kpiResult?.ToObject<WebHookDefectKPIsDto>();
            return kpi;
        }
        catch (Exception e)
        {
            // The exception is logged as a warning and swallowed, so a failing webhook yields no
            // KPIs instead of failing the caller.
            _logger.LogWarning(e, "Could not resolve defect KPIs in WebHookConnector.");
        }

        return null;
    }
}
