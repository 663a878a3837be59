/*
 * Exposes CRUD endpoints for a webhook connector's configuration under a project-scoped, version
 * 2.0 route. The abstract base does all the work. Each action goes through
 * IWebHookConfigurationService, and any form fields it returns pass through IMaskingService first,
 * so callers only see masked values. Create and update share one path: it deserializes the JSON
 * body, attaches the operation context, takes the id from the route, validates, then saves. The
 * concrete subclass only adds routing, versioning and authorization attributes and forwards its
 * dependencies to the base.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Asp.Versioning;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Security;
using UiPath.TestManagementHub.WebHook.Connector.Abstractions.Commands;
using UiPath.TestManagementHub.WebHook.Connector.Services;
using UiPath.TestManagementHub.WebApiCommon.Authorization;

namespace UiPath.TestManagementHub.WebHook.Connector.Controllers
{
    /// <summary>
    /// Attributes on the base apply to every derived controller; subclasses add their own route and
    /// further authorization on top.
    /// </summary>
    [OAuthAuthorize("Forbidden")]
    [ApiController]
    [ProducesResponseType((int)HttpStatusCode.Unauthorized)]
    public abstract class WebHookConfigurationControllerBase :
        ConnectorControllerBase<WebHookConfigurationControllerBase>
    {
        private readonly IValidationService _validator;
        private readonly IWebHookConfigurationService _configurationService;
        private readonly IOperationContextAccessor _operationContextAccessor;
        /// <summary>
        /// Applied to form-field results on both read and write before they are returned.
        /// </summary>
        private readonly IMaskingService _maskingService;

        protected WebHookConfigurationControllerBase(ILogger<WebHookConfigurationControllerBase> logger,
            IValidationService validator,
            IWebHookConfigurationService configurationService,
            IOperationContextAccessor operationContextAccessor,
            IMaskingService maskingService) : base(logger)
        {
            _validator = validator;
            _configurationService = configurationService;
            _maskingService = maskingService;
            _operationContextAccessor = operationContextAccessor;
        }

        public override async Task<ActionResult<IEnumerable<FormFieldDto>>> GetConfiguration(Guid id)
        {
            var formFields = await _configurationService.GetConfigurationAsync(id);
            var maskedFormFields = _maskingService.Mask(formFields);
            return Ok(maskedFormFields);
        }

        /// <summary>
        /// Create is an alias of update, so both go through the same deserialization, validation,
        /// save and masking.
        /// </summary>
        public override Task<ActionResult<IEnumerable<FormFieldDto>>> CreateConfiguration(Guid id, JObject configuration)
            => UpdateConfiguration(id, configuration);

        public override async Task<ActionResult<IEnumerable<FormFieldDto>>> UpdateConfiguration(Guid id, JObject configuration)
        {
            // Turns the raw body into the command and attaches the current operation context
            // before the id is set or validation runs.
            var webHookConfiguration = configuration
                .ToObject<UpdateWebHookConfiguration>()
                .UseCommandContext(_operationContextAccessor);
            // The route id is assigned after deserialization, so it wins over any Id the body
            // might carry.
            webHookConfiguration.Id = id;
            // Validation is awaited before the save, so the service only receives commands that
            // have been through the validator.
            await _validator.ValidateAsync(webHookConfiguration, true);
            var formFields = await _configurationService.UpdateConfigurationAsync(webHookConfiguration);
            var maskedFormFields = _maskingService.Mask(formFields);
            return Ok(maskedFormFields);
        }

        /// <summary>
        /// Returns 204 with no body once the service call completes.
        /// </summary>
        public override async Task<ActionResult> DeleteConfiguration(Guid id)
        {
            await _configurationService.DeleteConfigurationAsync(id);
            return NoContent();
        }
    }

    /// <summary>
    /// Mounts the base actions at a version 2.0, project-scoped route and adds licensed-user and
    /// project-settings permission checks on top of the base's OAuth attribute.
    /// </summary>
    [ApiVersion("2.0")]
    [Route("api/v{version:apiVersion}/{projectId}/webhookconnector")]
    [UiAuthorize("IsLicensedUser")]
    [ProducesResponseType((int)HttpStatusCode.Forbidden)]
    [HasPermissionOnProject("ProjectSettings.CRUD")]
    public class WebHookConfigurationController : WebHookConfigurationControllerBase
    {
        /// <summary>
        /// Passes every dependency through unchanged; all behavior lives in the base.
        /// </summary>
        public WebHookConfigurationController(ILogger<WebHookConfigurationController> logger,
            IValidationService validator,
            IWebHookConfigurationService configurationService,
            IOperationContextAccessor operationContextAccessor,
            IMaskingService maskingService) : base(logger, validator, configurationService, operationContextAccessor, maskingService)
        {
        }
    }
}
