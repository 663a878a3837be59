/*
 * Shared base for the Xray connector configuration endpoints, where each subclass supplies the
 * ConnectorType it serves. Create parses the JSON body into CreateOrUpdateXRayConfiguration,
 * stamps it with the subclass's connector type, validates it with XRayConfigurationValidator and
 * passes it to IXRayConfigurationService. Update reuses the same path. The form fields returned by
 * create, update and get all pass through IMaskingService before they leave the controller. Both
 * injected services are required at construction.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using FluentValidation.Results;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Controllers;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Commands;
using UiPath.TestManagementHub.XRay.Connector.Services;
using UiPath.TestManagementHub.XRay.Connector.Validators;
using System.Threading.Tasks;
using UiPath.TestManagementHub.JiraApi;
using UiPath.TestManagementHub.JiraApi.Serialization.Get;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.XRay.Connector.Controllers
{
    [ApiController]
    [OAuthAuthorize("Forbidden")]
    [ProducesResponseType(StatusCodes.Status401Unauthorized)]
    public abstract class XRayConnectorControllerBase : ConnectorControllerBase<XRayConnectorControllerBase>
    {
        private readonly IXRayConfigurationService _xRayConfigurationService;
        private readonly IMaskingService _maskingService;

        /// <summary>
        /// Each concrete controller sets this value, and it is written into every incoming
        /// configuration, so the request body cannot choose the connector type.
        /// </summary>
        protected abstract ConnectorType ConnectorType { get; }
        
        protected XRayConnectorControllerBase(
            ILogger<XRayConnectorControllerBase> logger,
            IXRayConfigurationService xRayConfigurationService,
            IMaskingService maskingService)
            : base(logger)
        {
            _xRayConfigurationService = xRayConfigurationService ?? throw new ArgumentNullException(nameof(xRayConfigurationService));
            _maskingService = maskingService ?? throw new ArgumentNullException(nameof(maskingService));
        }
        
        public override async Task<ActionResult<IEnumerable<FormFieldDto>>> CreateConfiguration([FromRoute(Name = "id")] Guid id, [FromBody] JObject configuration)
        {
            var xRayConfiguration = configuration.ToObject<CreateOrUpdateXRayConfiguration>();
            // Because the type is stamped before validation, the validator sees the controller's
            // type rather than whatever the body sent.
            xRayConfiguration.Type = ConnectorType;
            var validator = new XRayConfigurationValidator();
            ValidationResult result = validator.Validate(xRayConfiguration);
            if (!result.IsValid)
            {
                // Invalid input stops here, carrying every failure from the validator, before
                // anything reaches the configuration service.
                throw new CustomValidationException(result.Errors);
            }
            var formFields = await _xRayConfigurationService.CreateOrUpdateConfigurationAsync(id, xRayConfiguration);
            // The service's form fields are returned only after IMaskingService.Mask has processed
            // them.
            var maskedFormFields = _maskingService.Mask(formFields);
            return Ok(maskedFormFields);
        }

        public override async Task<ActionResult> DeleteConfiguration([FromRoute(Name = "id")] Guid id)
        {
            await _xRayConfigurationService.DeleteConfigurationAsync(id);
            return NoContent();
        }

        public override async Task<ActionResult<IEnumerable<FormFieldDto>>> GetConfiguration([FromRoute(Name = "id")] Guid id)
        {
            var formFields = await _xRayConfigurationService.GetConfigurationAsync(id);
            var maskedFormFields = _maskingService.Mask(formFields);
            return Ok(maskedFormFields);
        }

        /// <summary>
        /// Update shares the create path, so both are validated the same way and both call
        /// CreateOrUpdateConfigurationAsync.
        /// </summary>
        public override Task<ActionResult<IEnumerable<FormFieldDto>>> UpdateConfiguration([FromRoute(Name = "id")] Guid id, [FromBody] JObject configuration)
            => CreateConfiguration(id, configuration);
    }
}
