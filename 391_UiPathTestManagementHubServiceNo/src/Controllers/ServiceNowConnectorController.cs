/*
 * Versioned endpoint for ServiceNow connector configuration at
 * api/v{version}/{projectId}/ServiceNowConnector. It adds the licensed-user, ProjectSettings.CRUD
 * project-permission and 403 declarations on top of the base class, which holds all the action
 * logic.
 */
using Asp.Versioning;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.ServiceNow.Connector.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Security;
using static Microsoft.AspNetCore.Http.StatusCodes;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Controllers;

[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/{projectId}/[controller]")]
[UiAuthorize("IsLicensedUser")]
[ProducesResponseType(Status403Forbidden)]
[HasPermissionOnProject("ProjectSettings.CRUD")]
public class ServiceNowConnectorController : ServiceNowConnectorControllerBase
{
    /// <summary>
    /// Forwards its dependencies unchanged to the base constructor, which throws
    /// ArgumentNullException for a null validator, configuration service, context accessor or
    /// masking service.
    /// </summary>
    public ServiceNowConnectorController(
        ILogger<ServiceNowConnectorController> logger,
        IValidationService validator,
        IServiceNowConfigurationService configurationService,
        IOperationContextAccessor operationContextAccessor,
        IMaskingService maskingService)
        : base(logger, validator, configurationService, operationContextAccessor, maskingService)
    {
    }
}
