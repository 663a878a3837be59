using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;

namespace UiPath.TestManagementHub.Qtest.Connector.Services.Impl
{
    /// <summary>
    /// Answers defect figures for connections of type "qTest".
    /// </summary>
    public class QtestDefectKPIService : IDefectKPIService
    {
        public string ConnectorType => "qTest";

        /// <summary>
        /// The connection id is ignored and no data source is read; every call returns a fresh
        /// result with status Success and no other fields set.
        /// </summary>
        public async Task<KPIConnectorDefectsDto> GetDefectKPIsAsync(Guid connectionId)
        {
            var defectKPIs = new KPIConnectorDefectsDto
            {
                Status = ConnectorKPIStatus.Success,
            };

            return defectKPIs;
        }
    }
}
