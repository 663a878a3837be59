/*
 * Implements the configuration actions of ConnectorControllerBase for the Azure DevOps connector.
 * Each action goes through IAzureDevOpsConfigurationService. Before returning, the form fields
 * from read and write actions pass through IMaskingService. Creation and update share one path:
 * the JSON body is deserialized into an UpdateAzureDevOpsConfiguration command, bound to the
 * current operation context, validated, then applied.
 */
using System;
using System.Threading.Tasks;
using FluentValidation;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using AzureDevOpsConfigurationService = UiPath.TestManagementHub.AzureDevOps.Connector.Services.IAzureDevOpsConfigurationService;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Controllers
{
    [OAuthAuthorize("Forbidden")]
    [ApiController]
    [ProducesResponseType(StatusCodes.Status401Unauthorized)]
    public abstract class AzureDevOpsConnectorControllerBase : ConnectorControllerBase<AzureDevOpsConnectorControllerBase>
    {
        /// <summary>
        /// Applies the FluentValidation rules to the configuration command before anything is
        /// stored.
        /// </summary>
        private readonly IValidationService _validator;
        private readonly AzureDevOpsConfigurationService _azureDevOpsConfigurationService;
        private readonly IOperationContextAccessor _operationContextAccessor;
        private readonly IMaskingService _maskingService;

        protected AzureDevOpsConnectorControllerBase(
            ILogger<AzureDevOpsConnectorControllerBase> logger,
            IValidationService validator,
            AzureDevOpsConfigurationService azureDevOpsConfigurationService,
            IOperationContextAccessor operationContextAccessor,
            IMaskingService maskingService) : base(logger)
        {
            _validator = validator;
            _azureDevOpsConfigurationService = azureDevOpsConfigurationService;
            _operationContextAccessor = operationContextAccessor;
            _maskingService = maskingService;
        }

        /// <summary>
        /// Returns the stored configuration as form fields, masked so sensitive values are not
        /// echoed to the client.
        /// </summary>
        public override async Task<ActionResult<System.Collections.Generic.IEnumerable<FormFieldDto>>> GetConfiguration(Guid id)
        {
            var formFields = await _azureDevOpsConfigurationService.GetConfigurationAsync(id);
            return Ok(_maskingService.Mask(formFields));
        }

        /// <summary>
        /// Create has no separate logic; it runs exactly the same validation and update as
        /// UpdateConfiguration.
        /// </summary>
        public override Task<ActionResult<System.Collections.Generic.IEnumerable<FormFieldDto>>> CreateConfiguration(Guid id, JObject configuration)
            => UpdateConfiguration(id, configuration);

        public override async Task<ActionResult<System.Collections.Generic.IEnumerable<FormFieldDto>>> UpdateConfiguration(Guid id, JObject configuration)
        {
            // The JSON body is bound to the command type, and UseCommandContext attaches the
            // caller's operation context before validation.
            var configCommand = configuration.ToObject<UpdateAzureDevOpsConfiguration>()!.UseCommandContext(_operationContextAccessor);

            // Runs before UpdateConfigurationAsync, so a command that fails validation never
            // reaches the service.
            await _validator.ValidateAsync(configCommand, true);

            var formFields = await _azureDevOpsConfigurationService.UpdateConfigurationAsync(id, configCommand);

            // The response also goes through masking, so even a just-submitted secret is not sent
            // back in clear.
            var maskedFormFields = _maskingService.Mask(formFields);

            return Ok(maskedFormFields);
        }

        public override async Task<ActionResult> DeleteConfiguration(Guid id)
        {
            // Returns 204 with no body once the service call completes.
            await _azureDevOpsConfigurationService.DeleteConfigurationAsync(id);

            return NoContent();
        }
    }
}
