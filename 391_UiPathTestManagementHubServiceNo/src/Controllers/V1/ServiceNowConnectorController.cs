/*
 * Serves the ServiceNow connector endpoints as a deprecated version 1.0 API for callers passing
 * the IsAdmin policy; every action and dependency use come from the base class.
 */
using Asp.Versioning;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.ServiceNow.Connector.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Controllers.V1;

/// <summary>
/// The route token becomes "ServiceNowConnector", so requests go to api/ServiceNowConnector;
/// ServiceFilter resolves ApiSunsetFilterAttribute from the service container, so it must be
/// registered there.
/// </summary>
[ApiVersion("1.0", Deprecated = true)]
[Route("api/[controller]")]
[UiAuthorize("IsAdmin")]
[ServiceFilter(typeof(ApiSunsetFilterAttribute))]
public class ServiceNowConnectorController : ServiceNowConnectorControllerBase
{
    /// <summary>
    /// Forwards each dependency straight to the base constructor, so any base signature change must
    /// be mirrored here.
    /// </summary>
    public ServiceNowConnectorController(ILogger<ServiceNowConnectorController> logger,
        IValidationService validator,
        IServiceNowConfigurationService configurationService,
        IOperationContextAccessor operationContextAccessor,
        IMaskingService maskingService
    )
        : base(logger, validator, configurationService, operationContextAccessor, maskingService)
    {
    }
}
