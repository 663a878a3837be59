/*
 * Abstract base controller for the Jira connector's configuration endpoints. A derived controller
 * supplies ConnectorType, which is stamped onto each configuration it saves. Create and update
 * share one path: the JSON body is bound to a command and given the operation context. Then the
 * route id and connector type are forced onto it, it is validated, and it is stored through the
 * configuration service. Both get and update pass the returned form fields through the masking
 * service before answering, so neither returns them unmasked.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Jira.Connector.Services;
using UiPath.TestManagementHub.Jira.Connector.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Authorization;

namespace UiPath.TestManagementHub.Jira.Connector.Controllers;

[ApiController]
[OAuthAuthorize("Forbidden")]
[ProducesResponseType(StatusCodes.Status401Unauthorized)]
public abstract class JiraConnectorControllerBase : ConnectorControllerBase<JiraConnectorControllerBase>
{
    protected readonly IJiraConfigurationService _jiraConfigurationService;
    protected readonly IOperationContextAccessor _operationContextAccessor;
    private readonly IMaskingService _maskingService;

    /// <summary>
    /// Each concrete controller decides this value, so one base class can serve several connector
    /// types.
    /// </summary>
    protected abstract string ConnectorType { get; }

    protected JiraConnectorControllerBase(ILogger<JiraConnectorControllerBase> logger, IJiraConfigurationService jiraConfigurationService, IOperationContextAccessor operationContextAccessor, IMaskingService maskingService)
        :base(logger)
    {
        _jiraConfigurationService = jiraConfigurationService ?? throw new ArgumentNullException(nameof(jiraConfigurationService));
        _operationContextAccessor = operationContextAccessor?? throw new ArgumentNullException(nameof(operationContextAccessor));
        _maskingService = maskingService ?? throw new ArgumentNullException(nameof(maskingService));
    }

    /// <summary>
    /// Create has no path of its own: the same id and body go through UpdateConfiguration, so the
    /// service performs a create-or-update either way.
    /// </summary>
    public override Task<ActionResult<System.Collections.Generic.IEnumerable<FormFieldDto>>> CreateConfiguration([FromRoute(Name = "id")] Guid id, [FromBody] JObject configuration)
        => UpdateConfiguration(id, configuration);

    public override async Task<ActionResult> DeleteConfiguration([FromRoute(Name = "id")] Guid id)
    {
        await _jiraConfigurationService.DeleteConfigurationAsync(id);
        return NoContent();
    }

    public override async Task<ActionResult<System.Collections.Generic.IEnumerable<FormFieldDto>>> GetConfiguration([FromRoute(Name = "id")] Guid id)
    {
        var formFields = await _jiraConfigurationService.GetConfigurationAsync(id);
        // Values come back from the service unmasked and are masked here just before the response.
        var maskedFormFields = _maskingService.Mask(formFields);
        return Ok(maskedFormFields);
    }

    public override async Task<ActionResult<System.Collections.Generic.IEnumerable<FormFieldDto>>> UpdateConfiguration([FromRoute(Name = "id")] Guid id, [FromBody] JObject configuration)
    {
        // The body is bound and given the current operation context before any field is
        // overwritten.
        var jiraConfiguration = configuration.ToObject<CreateOrUpdateJiraConfiguration>().UseCommandContext(_operationContextAccessor);
        // The route id and the derived ConnectorType replace whatever the body held for these
        // fields, so the stored configuration always matches the URL and the controller.
        jiraConfiguration.ConnectionId = id;
        jiraConfiguration.Type = ConnectorType;

        var validator = new JiraConfigurationValidator();
        var validationResult = validator.Validate(jiraConfiguration);

        // Every validator error travels in the thrown exception, and the throw comes before the
        // service call, so an invalid configuration is never stored.
        if (!validationResult.IsValid) throw new Common.Exceptions.CustomValidationException(validationResult.Errors);

        var formFields = await _jiraConfigurationService.CreateOrUpdateConfigurationAsync(id, jiraConfiguration);
        var maskedFormFields = _maskingService.Mask(formFields);
        return Ok(maskedFormFields);
    }
}
