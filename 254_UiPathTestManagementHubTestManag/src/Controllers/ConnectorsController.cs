/*
 * Exposes the version 2.0 connector endpoints for one project to licensed users who hold the
 * project-settings CRUD permission. The shared create, read, update, delete and type actions are
 * inherited from the base controller. The constructor hands its dependencies straight to the base,
 * and this class adds one action that lists the project's connectors.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Asp.Versioning;
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Security;
using UiPath.TestManagementHub.Common.Security;
using UiPath.TestManagementHub.Common;

namespace UiPath.TestManagementHub.TestManagement.Controllers;

[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/{projectId}/[controller]")]
[UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
[ProducesResponseType(403)]
[HasPermissionOnProject(RbacPermissionNameConstants.ProjectSettingsCrud)]
public class ConnectorsController : ConnectorsControllerBase
{
    public ConnectorsController(
        ILogger<ConnectorsController> logger,
        IConnectorFacade connectorFacade,
        IConnectorModuleLoaderService connectorModuleLoaderService,
        IOperationContextAccessor operationContextAccessor,
        IMapper mapper,
        IMaskingService maskingService) : base(logger, connectorFacade, connectorModuleLoaderService, operationContextAccessor, mapper, maskingService)
    {
    }

    /// <summary>
    /// Returns the facade's task directly instead of an ActionResult, so the framework serializes
    /// the resulting sequence as the 200 body. The facade is reachable here because the base
    /// declares the field protected.
    /// </summary>
    [HttpGet("all")]
    [Produces("application/json")]
    [ProducesResponseType(200)]
    public Task<IEnumerable<ConnectorDto>> GetByProjectId([FromRoute] Guid projectId) => _connectorFacade.GetAllByProjectIdAsync(projectId);
}
