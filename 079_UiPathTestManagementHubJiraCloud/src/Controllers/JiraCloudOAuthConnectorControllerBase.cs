/*
 * Shared base for Jira Cloud OAuth connector controllers that adds one endpoint on top of the
 * generic Jira connector controller, which completes the OAuth authorization of a connector. The
 * request is mapped to an AuthorizeConnector command and stamped with the current operation
 * context and the route id. It is then handed to the configuration service, and the call answers
 * 204 with no body.
 */
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using System.Net.Mime;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Jira.Connector.Controllers;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Jira.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.JiraCloudOAuth.Connector.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Security;

namespace UiPath.TestManagementHub.JiraCloudOAuth.Connector.Controllers;

public abstract class JiraCloudOAuthConnectorControllerBase : JiraConnectorControllerBase
{
    private readonly IMapper _mapper;

    protected JiraCloudOAuthConnectorControllerBase(
        ILogger<JiraCloudOAuthConnectorControllerBase> logger,
        IJiraCloudOAuthConfigurationService jiraConfigurationService,
        IOperationContextAccessor operationContextAccessor,
        IMaskingService maskingService,
        IMapper mapper
    ) : base(logger, jiraConfigurationService, operationContextAccessor, maskingService)
    {
        // A null mapper fails at construction rather than on the first authorize request.
        _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
    }

    [HttpPost("{id}/authorize")]
    [Consumes(MediaTypeNames.Application.Json)]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [HasPermissionOnProject("Project.Read"), ApiExplorerSettings(IgnoreApi = true)]
    public async Task<ActionResult> AuthorizeConnector([FromRoute(Name = "id")] Guid id, [FromBody] ConnectorAuthorizationDto request)
    {
        var authorizeConnector = _mapper.Map<AuthorizeConnector>(request).UseCommandContext(_operationContextAccessor);
        // Set after mapping, so the connector id from the route wins over anything the mapper
        // filled in.
        authorizeConnector.ConnectorId = id;

        // The constructor accepts only an IJiraCloudOAuthConfigurationService and passes it to the
        // base, so this cast depends on the base keeping that instance in
        // _jiraConfigurationService.
        await ((IJiraCloudOAuthConfigurationService)_jiraConfigurationService).AuthorizeConnectorAsync(authorizeConnector);
        return NoContent();
    }

    protected override string ConnectorType => "JiraCloudOAuth";
}
