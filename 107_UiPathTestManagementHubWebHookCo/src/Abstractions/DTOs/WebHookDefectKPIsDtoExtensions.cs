/*
 * Converts defect statistics received from a webhook into the connector contract's KPI shape,
 * deriving the counts the webhook does not send.
 */
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;

namespace UiPath.TestManagementHub.WebHook.Connector.Abstractions.DTOs
{
    public static class WebHookDefectKPIsDtoExtensions
    {
        public static KPIConnectorDefectsDto ToKPIConnectorDefectsDto(this WebHookDefectKPIsDto webHookDefectKpis)
        {
            // A default input produces a Failed status with no counts instead of throwing.
            if (webHookDefectKpis == default)
            {
                return new KPIConnectorDefectsDto()
                {
                    Status = ConnectorKPIStatus.Failed
                };
            }
            // Moderate and closed counts are computed by subtraction. For example, 10 total, 3
            // critical and 4 open give 7 moderate and 6 closed. Nothing checks that the parts do
            // not exceed the total.
            return new KPIConnectorDefectsDto
            {
                Status = ConnectorKPIStatus.Success,
                TotalDefects = webHookDefectKpis.TotalDefects,
                CriticalDefects = webHookDefectKpis.CriticalDefects,
                ModerateDefects = webHookDefectKpis.TotalDefects - webHookDefectKpis.CriticalDefects,
                OpenDefects = webHookDefectKpis.OpenDefects,
                ClosedDefects = webHookDefectKpis.TotalDefects - webHookDefectKpis.OpenDefects,
                CriticalDefectsLink = webHookDefectKpis.CriticalDefectsLink
            };
        }
    }
}
