/*
 * Exposes project endpoints under api/v{version}/Projects by inheriting every action from the base
 * class. It adds one POST that looks up the owners of a batch of projects through the project
 * permission service.
 */
using System.Collections.Generic;
using Asp.Versioning;
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Services;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.TestManagement.Controllers;

[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/[controller]")]
public class ProjectsController : ProjectsControllerBase
{
	public ProjectsController(
		ILogger<ProjectsController> logger,
		IProjectService projectService,
		IOperationContextAccessor operationContextAccessor,
		IMapper mapper,
		IProjectPermissionService projectPermissionService) : base(logger, projectService, operationContextAccessor, mapper, projectPermissionService)
	{
	}
	
	/// <summary>
	/// POST is used so the id list can travel in the JSON body. The result is a dictionary keyed by
	/// project id, returned as 200.
	/// </summary>
	[HttpPost("fetchOwners")]
	[Consumes("application/json")]
	[Produces("application/json")]
	[ProducesResponseType(StatusCodes.Status200OK)]
	public async Task<ActionResult<IDictionary<Guid, DirectoryUserDto>>> GetProjectOwners([FromBody] IEnumerable<Guid> projectIds)
	{
		var projectOwners = await _projectPermissionService.GetProjectOwnersAsync(projectIds);

		return Ok(projectOwners);
	}
}
