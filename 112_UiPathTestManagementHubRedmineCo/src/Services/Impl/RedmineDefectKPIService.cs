/*
 * Supplies defect KPIs for Redmine connections, but computes none and reports every connection
 * with status None.
 */
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;

namespace UiPath.TestManagementHub.Redmine.Connector.Services.Impl
{
    public class RedmineDefectKPIService : IDefectKPIService
    {
        public RedmineDefectKPIService()
        {
        }
        /// <summary>
        /// Matches the "Redmine" type string passed to the capability service.
        /// </summary>
        public string ConnectorType => "Redmine";

        /// <summary>
        /// Marked async without awaiting anything, so the result is an already completed task.
        /// connectionId does not affect it.
        /// </summary>
        public async Task<KPIConnectorDefectsDto> GetDefectKPIsAsync(Guid connectionId)
        {
            KPIConnectorDefectsDto defectKPIs = new()
            {
                Status = ConnectorKPIStatus.None
            };

            return defectKPIs;
        }

    }
}
