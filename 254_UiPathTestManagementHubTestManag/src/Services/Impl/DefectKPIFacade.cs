/*
 * Routes a defect KPI request for a connector to the one injected defect KPI service whose
 * connector type matches the given connection type, and returns that service's result. An
 * unmatched type raises an unsupported-service error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl
{
    public class DefectKPIFacade : IDefectKPIFacade
    {
        private readonly IEnumerable<IDefectKPIService> _defectKpiServices;

        public DefectKPIFacade(IEnumerable<IDefectKPIService> defectKpiServices)
        {
            _defectKpiServices = defectKpiServices ?? throw new ArgumentNullException(nameof(defectKpiServices));
        }

        public async Task<KPIConnectorDefectsDto> GetConnectorDefectDtoAsync(Guid connectorId, string connectionType)
        {
            // String equality here is exact and case-sensitive. SingleOrDefault throws
            // InvalidOperationException if two registered services report the same connector type.
            var service = _defectKpiServices.SingleOrDefault(c => c.ConnectorType == connectionType);

            if (service == null)
            {
                // The connection type is attached under the "connectorType" key.
                throw new UnsupportedDefectKpiServiceException(
                    ErrorCodes.NotSupported_DefectKPIService_In_Connector,
                    new KeyValuePair<string, object>($"connectorType", connectionType));
            }

            return await service.GetDefectKPIsAsync(connectorId);
        }
    }
}
