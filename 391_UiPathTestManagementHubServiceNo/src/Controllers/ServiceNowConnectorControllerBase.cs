/*
 * Implements the connector-configuration actions for ServiceNow by delegating to the configuration
 * service. Both reads and writes pass the form fields returned by the service through the masking
 * service before responding. Creation is routed through the update path, so both share the same
 * validation and persistence.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;
using UiPath.TestManagementHub.ServiceNow.Connector.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using static Microsoft.AspNetCore.Http.StatusCodes;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Controllers;

[OAuthAuthorize("Forbidden")]
[ApiController]
[ProducesResponseType(Status401Unauthorized)]
public abstract class ServiceNowConnectorControllerBase : ConnectorControllerBase<ServiceNowConnectorControllerBase>
{
    private readonly IValidationService _validator;
    private readonly IServiceNowConfigurationService _configurationService;
    private readonly IOperationContextAccessor _operationContextAccessor;
    private readonly IMaskingService _maskingService;

    protected ServiceNowConnectorControllerBase(
        ILogger<ServiceNowConnectorControllerBase> logger,
        IValidationService validator,
        IServiceNowConfigurationService configurationService,
        IOperationContextAccessor operationContextAccessor,
        IMaskingService maskingService) : base(logger)
    {
        // The logger is handed to the base class and is not checked here; the other four
        // dependencies fail fast when null.
        _validator = validator ?? throw new ArgumentNullException(nameof(validator));
        _configurationService = configurationService ?? throw new ArgumentNullException(nameof(configurationService));
        _maskingService = maskingService ?? throw new ArgumentNullException(nameof(maskingService));
        _operationContextAccessor = operationContextAccessor ?? throw new ArgumentNullException(nameof(operationContextAccessor));
    }

    public override async Task<ActionResult<IEnumerable<FormFieldDto>>> GetConfiguration(Guid id)
    {
        var formFields = await _configurationService.GetConfigurationAsync(id);
        var maskedFormFields = _maskingService.Mask(formFields);
        return Ok(maskedFormFields);
    }

    /// <summary>
    /// Creation and update behave identically, including validation and masking of the response.
    /// </summary>
    public override async Task<ActionResult<IEnumerable<FormFieldDto>>> CreateConfiguration(Guid id, JObject configuration)
    {
        return await UpdateConfiguration(id, configuration);
    }

    public override async Task<ActionResult<IEnumerable<FormFieldDto>>> UpdateConfiguration(Guid id, JObject configuration)
    {
        // The body is deserialized and then tied to the current operation context. The route id is
        // assigned afterwards, so it overrides any Id sent in the body.
        var serviceNowConfiguration = configuration.ToObject<UpdateServiceNowConfiguration>().UseCommandContext(_operationContextAccessor);
        serviceNowConfiguration.Id = id;
        
        // Validation runs before the update, so the service receives a command that has passed
        // validation and carries the route id.
        await _validator.ValidateAsync(serviceNowConfiguration, true);
        var formFields = await _configurationService.UpdateConfigurationAsync(serviceNowConfiguration);
        var maskedFormFields = _maskingService.Mask(formFields);
        return Ok(maskedFormFields);
    }

    public override async Task<ActionResult> DeleteConfiguration(Guid id)
    {
        // A successful delete answers 204 with no body.
        await _configurationService.DeleteConfigurationAsync(id);
        return NoContent();
    }
}
