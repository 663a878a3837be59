/*
 * Serves the deprecated version 1.0 of the Azure DevOps connector API, gated by the "IsAdmin"
 * UiAuthorize check and the sunset filter. All endpoint behavior comes from the base class; this
 * class only adds the version, route and filter attributes and forwards its injected services.
 */
using Asp.Versioning;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.AzureDevOps.Connector.Services;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Controllers.V1;

/// <summary>
/// The [controller] token makes the route api/AzureDevOpsConnector. ServiceFilter resolves the
/// sunset filter from dependency injection, so it must be registered there.
/// </summary>
[ApiVersion("1.0", Deprecated = true)]
[Route("api/[controller]")]
[UiAuthorize(new string[] { "IsAdmin" })]
[ServiceFilter(typeof(ApiSunsetFilterAttribute))]
public class AzureDevOpsConnectorController : AzureDevOpsConnectorControllerBase
{
    // Each dependency goes to the base constructor unchanged, in the same order.
    public AzureDevOpsConnectorController(
        ILogger<AzureDevOpsConnectorController> logger,
        IValidationService validator,
        IAzureDevOpsConfigurationService azureDevOpsConfigurationService,
        IOperationContextAccessor operationContextAccessor,
        IMaskingService maskingService
    ) : base(logger, validator, azureDevOpsConfigurationService, operationContextAccessor, maskingService)
    {
    }
}
