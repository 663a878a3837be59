/*
 * Implements the Redmine connector's configuration CRUD and tracker lookup over HTTP. Create and
 * update share one path: the JSON body is converted to a command, has the operation context
 * applied, is tagged with the route id and validated, and is then saved by the configuration
 * service. Both reads and writes pass their form fields through the masking service, so every
 * configuration response goes out masked. Tracker retrieval passes the request body straight to
 * the REST service and returns what it yields.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Redmine.Connector.Services;
using UiPath.TestManagementHub.Redmine.Connector.Validators;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.Redmine.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.WebApiCommon.Authorization;

namespace UiPath.TestManagementHub.Redmine.Connector.Controllers;

[OAuthAuthorize("Forbidden")]
[ApiController]
[ProducesResponseType(401)]
public abstract class RedmineConnectorControllerBase : ConnectorControllerBase<RedmineConnectorControllerBase>
{
    /// <summary>
    /// Protected so derived controllers can reach the configuration service and operation context,
    /// while the masking and tracker services stay private.
    /// </summary>
    protected readonly IRedmineConfigurationService _redmineConfigurationService;
    protected readonly IOperationContextAccessor _operationContextAccessor;
    private readonly IMaskingService _maskingService;
    private readonly IRedmineRestService _redmineTrackerService;

    protected RedmineConnectorControllerBase(
        ILogger<RedmineConnectorControllerBase> logger,
        IRedmineConfigurationService redmineConfigurationService,
        IOperationContextAccessor operationContextAccessor,
        IMaskingService maskingService,
        IRedmineRestService redmineTrackerService) : base(logger)
    {
        // Each dependency is checked here, so a missing registration fails when the controller is
        // constructed rather than partway through an action.
        _redmineConfigurationService = redmineConfigurationService ?? throw new ArgumentNullException(nameof(redmineConfigurationService));
        _operationContextAccessor = operationContextAccessor ?? throw new ArgumentNullException(nameof(operationContextAccessor));
        _maskingService = maskingService ?? throw new ArgumentNullException(nameof(maskingService));
        _redmineTrackerService = redmineTrackerService ?? throw new ArgumentNullException(nameof(redmineTrackerService));
    }

    /// <summary>
    /// Create is an alias for update, and the service's create-or-update call decides which one
    /// applies.
    /// </summary>
    public override Task<ActionResult<IEnumerable<FormFieldDto>>> CreateConfiguration([FromRoute(Name = "id")] Guid id, [FromBody] JObject configuration)
    {
        return UpdateConfiguration(id, configuration);
    }

    /// <summary>
    /// Returns 204 with no body once the deletion completes.
    /// </summary>
    public override async Task<ActionResult> DeleteConfiguration([FromRoute(Name = "id")] Guid id)
    {
        await _redmineConfigurationService.DeleteConfigurationAsync(id);
        return NoContent();
    }

    public override async Task<ActionResult<IEnumerable<FormFieldDto>>> GetConfiguration([FromRoute(Name = "id")] Guid id)
    {
        var formFields = await _redmineConfigurationService.GetConfigurationAsync(id);
        var maskedFormFields = _maskingService.Mask(formFields);
        return Ok(maskedFormFields);
    }

    public override async Task<ActionResult<IEnumerable<FormFieldDto>>> UpdateConfiguration([FromRoute(Name = "id")] Guid id, [FromBody] JObject configuration)
    {
        // Converts the raw JSON into the command and applies the operation context to it before
        // validation.
        var redmineConfiguration = configuration.ToObject<Payloads.Commands.CreateOrUpdateRedmineConfiguration>().UseCommandContext(_operationContextAccessor);
        // The route id overrides any ConnectionId sent in the body, so the saved record always
        // follows the URL.
        redmineConfiguration.ConnectionId = id;
        var validator = new RedmineConfigurationValidator();
        var validationResult = validator.Validate(redmineConfiguration);
        // Invalid input throws with the validator's errors before anything is stored.
        if (!validationResult.IsValid)
        {
            throw new CustomValidationException(validationResult.Errors);
        }
        var formFields = await _redmineConfigurationService.CreateOrUpdateConfigurationAsync(id, redmineConfiguration);
        var maskedFormFields = _maskingService.Mask(formFields);
        return Ok(maskedFormFields);
    }

    /// <summary>
    /// Virtual so a derived controller can report a different connector type name.
    /// </summary>
    protected virtual string ConnectorType { get; } = "Redmine";

    /// <summary>
    /// POST so the fetch parameters can be sent in the request body.
    /// </summary>
    [HttpPost("trackers")]
    [Produces("application/json")]
    [ProducesResponseType(200)]
    [ProducesResponseType(401)]
    public async Task<ActionResult<IEnumerable<RedmineTrackerDto>>> GetTrackers([FromBody] Payloads.Commands.FetchTrackersFromRedmine fetchRedmineTrackers)
    {
        var trackers = await _redmineTrackerService.GetTrackersAsync(fetchRedmineTrackers);
        return Ok(trackers);
    }
}
