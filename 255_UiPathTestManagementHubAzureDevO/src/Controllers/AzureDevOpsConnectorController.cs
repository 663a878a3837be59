/*
 * Concrete, versioned entry point for a project's Azure DevOps connector configuration. The route
 * carries the API version and a projectId segment. The attributes restrict access to licensed
 * users holding the ProjectSettings.CRUD permission on that project and document a 403 response.
 * Every action is inherited from AzureDevOpsConnectorControllerBase, and the constructor only
 * forwards its dependencies there.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Security;
using UiPath.TestManagementHub.Common.Services;
using AzureDevOpsConfigurationService = UiPath.TestManagementHub.AzureDevOps.Connector.Services.IAzureDevOpsConfigurationService;
using Asp.Versioning;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Controllers
{
    /// <summary>
    /// The authorization attributes here add to the OAuth check declared on the base class.
    /// </summary>
    [ApiVersion("2.0")]
    [Route("api/v{version:apiVersion}/{projectId}/[controller]")]
    [UiAuthorize("IsLicensedUser")]
    [ProducesResponseType(StatusCodes.Status403Forbidden)]
    [HasPermissionOnProject("ProjectSettings.CRUD")]
    public class AzureDevOpsConnectorController : AzureDevOpsConnectorControllerBase
    {
        /// <summary>
        /// Passes every dependency unchanged to the base, which holds them in private fields.
        /// </summary>
        public AzureDevOpsConnectorController(
            ILogger<AzureDevOpsConnectorController> logger,
            IValidationService validator,
            AzureDevOpsConfigurationService azureDevOpsConfigurationService,
            IOperationContextAccessor operationContextAccessor,
            IMaskingService maskingService) : base(logger, validator, azureDevOpsConfigurationService, operationContextAccessor, maskingService)
        {
        }
    }
}
