/*
 * Concrete Jira Cloud OAuth connector controller, routed as
 * api/v{version}/{projectId}/JiraCloudOAuthConnector under API version 2.0 and open only to
 * licensed users. Its four configuration overrides add a ProjectSettings.CRUD project permission
 * and forward the route id and body unchanged to the base implementation, where the logic lives.
 * The authorize endpoint inherited from the base is not overridden and keeps its own Project.Read
 * permission.
 */
using AutoMapper;
using Asp.Versioning;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.JiraCloudOAuth.Connector.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Security;
using UiPath.TestManagementHub.WebApiCommon;


namespace UiPath.TestManagementHub.JiraCloudOAuth.Connector.Controllers;

[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/{projectId}/[controller]")]
[UiAuthorize("IsLicensedUser")]
[ProducesResponseType(StatusCodes.Status403Forbidden)]
public class JiraCloudOAuthConnectorController : JiraCloudOAuthConnectorControllerBase
{
    /// <summary>
    /// Passes its dependencies to the base unchanged, and the base rejects a null mapper.
    /// </summary>
    public JiraCloudOAuthConnectorController(
        ILogger<JiraCloudOAuthConnectorController> logger,
        IJiraCloudOAuthConfigurationService jiraConfigurationService,
        IOperationContextAccessor operationContextAccessor,
        IMaskingService maskingService,
        IMapper mapper
    ) : base(logger, jiraConfigurationService, operationContextAccessor, maskingService, mapper)
    { }

    /// <summary>
    /// Creating, reading, updating and deleting a configuration all demand the same
    /// ProjectSettings.CRUD permission, so even reading one needs more than a read permission.
    /// </summary>
    [HasPermissionOnProject("ProjectSettings.CRUD")]
    public override Task<ActionResult<IEnumerable<FormFieldDto>>> CreateConfiguration([FromRoute(Name = "id")] Guid id, [FromBody] JObject configuration)
        => base.CreateConfiguration(id, configuration);

    [HasPermissionOnProject("ProjectSettings.CRUD")]
    public override Task<ActionResult> DeleteConfiguration([FromRoute(Name = "id")] Guid id)
        => base.DeleteConfiguration(id);

    [HasPermissionOnProject("ProjectSettings.CRUD")]
    public override Task<ActionResult<IEnumerable<FormFieldDto>>> GetConfiguration([FromRoute(Name = "id")] Guid id)
        => base.GetConfiguration(id);

    [HasPermissionOnProject("ProjectSettings.CRUD")]
    public override Task<ActionResult<IEnumerable<FormFieldDto>>> UpdateConfiguration([FromRoute(Name = "id")] Guid id, [FromBody] JObject configuration)
        => base.UpdateConfiguration(id, configuration);
}
