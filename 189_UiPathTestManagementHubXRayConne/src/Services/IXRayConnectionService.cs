/*
 * Store for Xray connections, extending the generic connection and token-check services. The
 * webhook controller calls CheckTestCaseCapabilityByTokenAsync to decide whether to process a
 * call. The update-automation job treats a null result from GetByIdAsync as an unknown connection.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Authorization;
using UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Commands;
using UiPath.TestManagementHub.XRay.Connector.Payloads.DTOs;

namespace UiPath.TestManagementHub.XRay.Connector.Services;

public interface IXRayConnectionService : IConnectionService<XRayConnectionDto, CreateXRayConnection>, ITokenCheckService
{
    Task<IEnumerable<XRayConnectionDto>> GetConnectionsByProjectIdAsync(Guid tmProjectId);

    Task<bool> CheckTestCaseCapabilityByTokenAsync(string token);

    Task<IEnumerable<XRayConnectionDto>> GetAllConfigurationsWithDefaultEncryptionAsync();
    Task<XRayConnectionDto> UpdatePasswordAsync(UpdatePassword updatePassword);
}
