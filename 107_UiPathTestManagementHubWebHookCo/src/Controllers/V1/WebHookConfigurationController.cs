/*
 * Serves webhook configuration endpoints under api/webhookconnector as deprecated API version 1.0,
 * guarded by UiAuthorize with the IsAdmin requirement. Endpoint behaviour comes from the base
 * class, and this class only adds routing, versioning and filter attributes.
 */
using Asp.Versioning;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebHook.Connector.Services;

namespace UiPath.TestManagementHub.WebHook.Connector.Controllers.V1
{
    /// <summary>
    /// ServiceFilter gets ApiSunsetFilterAttribute from dependency injection, so that type must be
    /// registered there or requests fail.
    /// </summary>
    [ApiVersion("1.0", Deprecated = true)]
    [Route("api/webhookconnector")]
    [UiAuthorize(new[] { "IsAdmin" })]
    [ServiceFilter(typeof(ApiSunsetFilterAttribute))]
    public class WebHookConfigurationController : WebHookConfigurationControllerBase
    {
        // Passes all five dependencies unchanged, in the same order, to the base constructor.
        public WebHookConfigurationController(ILogger<WebHookConfigurationController> logger, IValidationService validator, IWebHookConfigurationService configurationService, IOperationContextAccessor operationContextAccessor, IMaskingService maskingService) : base(logger, validator, configurationService, operationContextAccessor, maskingService)
        {
        }
    }
}
