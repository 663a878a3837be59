/*
 * Provides the shared project endpoints for derived controllers: paged listing, lookup by id or by
 * prefix, create, update and delete. Each action either passes route or query values straight to
 * the project service, or maps the request to a command with AutoMapper. In the second case it
 * attaches the operation context, logs the command and sends it to the service. Create, update and
 * delete require a licensed user. Lookup by id, update and delete check a per-project permission
 * named by the route parameter, while creation checks a tenant-level permission.
 */
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Services;
using UiPath.TestManagementHub.TestManagement.Security;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Controllers;
using UiPath.TestManagementHub.WebApiCommon.Security;
using UiPath.TestManagementHub.Common.Security;

namespace UiPath.TestManagementHub.TestManagement.Controllers;

[ApiController]
[UiAuthorize(TMHPolicies.TmhPolicyIsUser)]
[OAuthAuthorize(OAuthScopeNames.Projects)]
[ProducesResponseType(StatusCodes.Status400BadRequest)]
[ProducesResponseType(StatusCodes.Status401Unauthorized)]
[ProducesResponseType(StatusCodes.Status500InternalServerError)]
[EndpointSeverity(Severity.Low)]
public abstract class ProjectsControllerBase : AuthorizableControllerBase<ProjectsControllerBase>
{
	/// <summary>
	/// Protected so derived controllers can add actions that reuse these services, as the owners
	/// lookup does.
	/// </summary>
	protected readonly IProjectService _projectService;
	protected readonly IProjectPermissionService _projectPermissionService;
	private readonly IOperationContextAccessor _operationContextAccessor;
	private readonly IMapper _mapper;

	protected ProjectsControllerBase(
		ILogger<ProjectsControllerBase> logger,
		IProjectService projectService,
		IOperationContextAccessor operationContextAccessor,
		IMapper mapper,
		IProjectPermissionService projectPermissionService
	) : base(logger)
	{
		// Each dependency is checked at construction, so a missing registration throws
		// ArgumentNullException before any request is handled.
		_projectService = projectService ?? throw new ArgumentNullException(nameof(projectService));
		_operationContextAccessor = operationContextAccessor ?? throw new ArgumentNullException(nameof(operationContextAccessor));
		_mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
		_projectPermissionService = projectPermissionService ?? throw new ArgumentNullException(nameof(projectPermissionService));
	}

	[HttpGet]
	[Produces("application/json")]
	[ProducesResponseType(StatusCodes.Status200OK)]
	[StudioUsage]
	public async Task<ActionResult<PagingModelDto<ProjectDto>>> GetProjects([FromQuery] PagingSortingSearchRequestModel projectsQuery)
	{
		// Paging, sorting and search values are bound from the query string. The service result is
		// wrapped by AsPagingResponse before it is returned.
		var result =  await _projectService.GetProjectsAsync(projectsQuery);
		return Ok(result.AsPagingResponse());
	}
	
	[HttpGet("{id}")]
	[Produces("application/json")]
	[ProducesResponseType(StatusCodes.Status200OK)]
	[ProducesResponseType(StatusCodes.Status403Forbidden)]
	[ProducesResponseType(StatusCodes.Status404NotFound)]
	[HasPermissionOnProject("id", RbacPermissionNameConstants.ProjectRead)]
	public async Task<ActionResult<ProjectDto>> GetById(Guid id)
	{
		var result = await _projectService.GetByIdAsync(id);

		return Ok(result);
	}
	
	/// <summary>
	/// Permission is checked by the prefix attribute rather than by a project id, because this
	/// route carries no id.
	/// </summary>
	[HttpGet("prefix/{projectPrefix}")]
	[AuthorizeByProjectPrefix(RbacPermissionNameConstants.ProjectRead)]
	[Produces("application/json")]
	[ProducesResponseType(StatusCodes.Status200OK)]
	[ProducesResponseType(StatusCodes.Status403Forbidden)]
	[ProducesResponseType(StatusCodes.Status404NotFound)]
	[SwaggerOperation(description: "Permission(s): Project.Read")]
	public async Task<ActionResult<ProjectDto>> GetProjectByProjectPrefix(string projectPrefix)
	{
		// The prefix is trimmed before lookup, so " ABC " and "ABC" resolve the same. A null
		// prefix stays null and is passed on as null.
		var result = await _projectService.GetByProjectPrefixAsync(projectPrefix?.Trim());

		return Ok(result);
	}

	/// <summary>
	/// Creates a new project.
	/// </summary>
	/// <remarks>
	/// A project is the top level enclosing entity for test automation, it is the main entry
	/// point when using TestManager.
	/// </remarks>
	[HttpPost]
	[UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
	[Consumes("application/json")]
	[Produces("application/json")]
	[ProducesResponseType(StatusCodes.Status201Created)]
	[HasPermissionOnTenant(RbacPermissionNameConstants.ProjectCreate)]
	public async Task<ActionResult<ProjectDto>> Create([FromBody] CreateProjectRequest createProjectRequest)
	{
		// The context is attached to the mapped command before logging, so the logged text is
		// whatever the command's string form shows at that point.
		var command = _mapper.Map<Abstractions.Commands.CreateProject>(createProjectRequest).UseCommandContext(_operationContextAccessor);
		_logger.LogInformation($"CreateAsync {command}");
		var result = await _projectService.CreateAsync(command);
		// Returns 201 with a Location header built from GetById and the new project's Id, and the
		// created DTO in the body.
		return CreatedAtAction(nameof(GetById), new { id = result.Id }, result);
	}
	
	/// <summary>
	/// Updates a project.
	/// </summary>
	/// <remarks>
	/// Updates the basic project info like name, type and description
	/// </remarks>
	[HttpPut("{id}")]
	[UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
	[HasPermissionOnProject("id", RbacPermissionNameConstants.ProjectEdit)]
	[Consumes("application/json")]
	[Produces("application/json")]
	[ProducesResponseType(StatusCodes.Status204NoContent)]
	[ProducesResponseType(StatusCodes.Status403Forbidden)]
	public async Task<ActionResult> Update([FromRoute] Guid id, [FromBody] UpdateProjectRequest updateProjectRequest)
	{
		var updateProject = _mapper.Map<Abstractions.Commands.UpdateProject>(updateProjectRequest)
													.UseCommandContext(_operationContextAccessor);
		// The id is set after mapping, so the route id replaces any Id the mapping produced from
		// the body.
		updateProject.Id = id;
		
		_logger.LogInformation($"UpdateAsync {updateProject}");
		await _projectService.UpdateAsync(updateProject);

		return NoContent();
	}
	
	/// <summary>
	/// Deletes a project.
	/// </summary>
	/// <remarks>
	/// A project's items (components, suites, tests) are also deleted when this action is called.
	/// </remarks>
	[HttpDelete("{id}")]
	[UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
	[HasPermissionOnProject("id", RbacPermissionNameConstants.ProjectDelete)]
	[Consumes("application/json")]
	[Produces("application/json")]
	[ProducesResponseType(StatusCodes.Status204NoContent)]
	[ProducesResponseType(StatusCodes.Status403Forbidden)]
	[ProducesResponseType(StatusCodes.Status409Conflict)]
	public async Task<ActionResult> Delete(Guid id)
	{   
		// The delete command carries only the id and the operation context. Any cascade of the
		// project's items is left to the service.
		var command = new Abstractions.Commands.DeleteProject(){Id = id}.UseCommandContext(_operationContextAccessor);

		_logger.LogInformation($"{nameof(Abstractions.Commands.DeleteProject)} {command}");
		await _projectService.DeleteAsync(command);

		// A successful delete gives 204 with no body.
		return NoContent();
	}
}
