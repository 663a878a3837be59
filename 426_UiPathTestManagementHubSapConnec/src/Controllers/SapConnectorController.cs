/*
 * Exposes the SAP connector endpoints as version 2.0 of the API, under a route that carries the
 * project id and the controller name. Every request must satisfy the IsLicensedUser authorization
 * requirement and the ProjectSettings.CRUD permission on the routed project. All actions come from
 * the abstract base controller, and this class only fixes route, version and authorization and
 * forwards its injected services.
 */
using Asp.Versioning;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.FeatureFlags;
using UiPath.TestManagementHub.Heatmap.Services;
using UiPath.TestManagementHub.Sap.Connector.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Security;

namespace UiPath.TestManagementHub.Sap.Connector.Controllers
{
    [ApiVersion("2.0")]
    [Route("api/v{version:apiVersion}/{projectId}/[controller]")]
    [UiAuthorize(new[] { "IsLicensedUser" })]
    [ProducesResponseType(StatusCodes.Status403Forbidden)]
    [HasPermissionOnProject(permission: "ProjectSettings.CRUD")]
    public class SapConnectorController : SapConnectorControllerBase
    {
        // Each dependency is passed to the base unchanged. The base rejects null configuration,
        // context and masking services but stores the heatmap and feature flag services as given.
        public SapConnectorController(ILogger<SapConnectorController> logger, ISapConfigurationService sapConfigurationService, IOperationContextAccessor operationContextAccessor, IHeatmapService heatmapService, IFeatureFlagService featureFlagService, IMaskingService maskingService)
             : base(logger, sapConfigurationService, operationContextAccessor, heatmapService, featureFlagService, maskingService)
        {
        }
    }
}
