/*
 * Exposes the qTest connector's configuration endpoints for one project. Create and update share
 * one path: it binds the raw JSON to a command, stamps it with the route's connection id and
 * operation context, validates it, and then hands it to the configuration service. Every
 * configuration the endpoints return goes through the masking service first. The field-types
 * endpoint passes its request body straight to the service, and its result is not masked.
 */
using Asp.Versioning;
using FluentValidation.Results;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Qtest.Connector.Services;
using UiPath.TestManagementHub.Qtest.Connector.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Security;

namespace UiPath.TestManagementHub.Qtest.Connector.Controllers;

/// <summary>
/// The class-level route, version and authorization attributes apply to every action, so each call
/// carries the projectId route segment and must pass all three authorization checks.
/// </summary>
[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/{projectId}/[controller]")]
[UiAuthorize(new[] { "IsLicensedUser" })]
[ApiController]
[ProducesResponseType(401)]
[OAuthAuthorize(new[] { "Forbidden" })]
[HasPermissionOnProject("ProjectSettings.CRUD")]
public class QtestConnectorController : ConnectorControllerBase<QtestConnectorController>
{
    private readonly IQtestConfigurationService _qTestConfigurationService;
    private readonly IOperationContextAccessor _operationContextAccessor;
    private readonly IMaskingService _maskingService;
    // Virtual, so a subclass can report a different connector type.
    protected virtual string ConnectorType => "qTest";

    public QtestConnectorController(
        ILogger<QtestConnectorController> logger,
        IQtestConfigurationService qTestConfigurationService,
        IOperationContextAccessor operationContextAccessor,
        IMaskingService maskingService)
        : base(logger)
    {
        _qTestConfigurationService = qTestConfigurationService;
        _operationContextAccessor = operationContextAccessor;
        _maskingService = maskingService;
    }

    // Reads the stored configuration and masks it before returning it.
    public override async Task<ActionResult<IEnumerable<FormFieldDto>>> GetConfiguration(Guid id)
    {
        var formFields = await _qTestConfigurationService.GetConfigurationAsync(id);
        var maskedFormFields = _maskingService.Mask(formFields);
        return Ok(maskedFormFields);
    }

    // Shares CreateUpdate with UpdateConfiguration, so creating and updating run the same
    // validation and service call.
    public override async Task<ActionResult<IEnumerable<FormFieldDto>>> CreateConfiguration(Guid id, JObject configuration)
    {
        var maskedFormFields = await CreateUpdate(id, configuration);
        return Ok(maskedFormFields);
    }

    public override async Task<ActionResult<IEnumerable<FormFieldDto>>> UpdateConfiguration(
        [FromRoute(Name = "id")] Guid id,
        [FromBody] JObject configuration)
    {
        var maskedFormFields = await CreateUpdate(id, configuration);
        return Ok(maskedFormFields);
    }

    // Binds, validates and saves a configuration, then returns the saved form fields masked.
    private async Task<IEnumerable<FormFieldDto>> CreateUpdate(Guid id, JObject configuration)
    {
        // UseCommandContext attaches the current operation context to the bound command before it
        // is validated or saved.
        var qTestConfiguration = configuration.ToObject<CreateOrUpdateQtestConfiguration>().UseCommandContext(_operationContextAccessor);
        // The id from the route overwrites any ConnectionId sent in the body, and it is set before
        // validation so the validator checks the real id.
        qTestConfiguration.ConnectionId = id;
        var validator = new QtestConfigurationValidator();
        ValidationResult validationResult = await validator.ValidateAsync(qTestConfiguration);
        // On failure all validator errors go into one CustomValidationException, and the service
        // is never called, so nothing is saved.
        if (!validationResult.IsValid)
        {
            throw new CustomValidationException(validationResult.Errors);
        }
        
        var formFields = await _qTestConfigurationService.CreateOrUpdateConfigurationAsync(id, qTestConfiguration);
        var maskedFormFields = _maskingService.Mask(formFields);

        return maskedFormFields;
    }

    // Answers 204 with no body once the service has deleted the configuration.
    public override async Task<ActionResult> DeleteConfiguration(Guid id)
    {
        await _qTestConfigurationService.DeleteConfigurationAsync(id);
        return NoContent();
    }

    // POST so the lookup request can travel in the body; the result comes back without masking.
    [HttpPost("field-types")]
    [Produces("application/json")]
    [ProducesResponseType(200)]
    public async Task<ActionResult<QtestFieldTypesDto>> GetFieldTypes([FromBody] FetchFieldTypesFromQtest fetchFieldTypes)
    {
        var result = await _qTestConfigurationService.GetQtestFieldTypes(fetchFieldTypes);
        return Ok(result);
    }
}
