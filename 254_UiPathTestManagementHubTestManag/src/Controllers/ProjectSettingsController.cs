/*
 * Serves the settings of one project over HTTP, with the project id taken from the route. A GET
 * passes that id to the settings service and returns its result unchanged. A PUT builds an update
 * command from the route id and the body's time zone, attaches the current operation context, and
 * gives it to the service. Any caller must pass the class-level user and OAuth checks. Reading
 * also needs project-read permission, and updating needs a licensed user with project-edit
 * permission.
 */
using Asp.Versioning;
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Controllers;
using UiPath.TestManagementHub.WebApiCommon.Security;
using UiPath.TestManagementHub.Common.Security;
using UiPath.TestManagementHub.Common;

namespace UiPath.TestManagementHub.TestManagement.Controllers;

[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/{projectId}/[controller]")]
[ApiController]
[UiAuthorize(TMHPolicies.TmhPolicyIsUser)]
[OAuthAuthorize(OAuthScopeNames.Projects)]
[Produces("application/json")]
[ProducesResponseType(StatusCodes.Status400BadRequest)]
[ProducesResponseType(StatusCodes.Status401Unauthorized)]
[ProducesResponseType(StatusCodes.Status403Forbidden)]
[ProducesResponseType(StatusCodes.Status404NotFound)]
[ProducesResponseType(StatusCodes.Status500InternalServerError)]
[EndpointSeverity(Severity.Low)]
public class ProjectSettingsController :  AuthorizableControllerBase<ProjectSettingsController>
{
	/// <summary>
	/// Receives both the read and the update calls, so the controller holds no settings state of
	/// its own.
	/// </summary>
	private readonly IProjectSettingsService _projectSettingsService;
	private readonly IOperationContextAccessor _operationContextAccessor;
	private readonly IMapper _mapper;
	public ProjectSettingsController(ILogger<ProjectSettingsController> logger,
		IProjectSettingsService projectSettingsService,
        IOperationContextAccessor operationContextAccessor,
		IMapper mapper) : base(logger)
	{
		_projectSettingsService = projectSettingsService;
		_operationContextAccessor = operationContextAccessor;
		_mapper = mapper;
	}
	
	/// <summary>
	/// Gets the project settings for the requested project
	/// </summary>
	/// <remarks>
	/// This will get the json config of the project settings for the requested project
	/// </remarks>
	[HttpGet]
	[ProducesResponseType(StatusCodes.Status200OK)]
	[HasPermissionOnProject("projectId", RbacPermissionNameConstants.ProjectRead)]
	public async Task<ActionResult<ProjectSettingsDto>> GetProjectSettings([FromRoute] Guid projectId)
	{
		// The service's result goes back as a 200 body as it is; this action adds no not-found
		// handling of its own.
		var projectSettings = await _projectSettingsService.GetForProjectIdAsync(projectId);
		return Ok(projectSettings);
	}

	/// <summary>
	/// Updated the project settings for the requested project
	/// </summary>
	/// <remarks>
	/// This will save the json config of the project settings for the requested project
	/// </remarks>
	[HttpPut]
	[UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
	[HasPermissionOnProject("projectId", RbacPermissionNameConstants.ProjectEdit)]
	[Consumes("application/json")]
	[ProducesResponseType(StatusCodes.Status204NoContent)]
	public async Task<ActionResult> UpdateProjectSettings([FromRoute] Guid projectId,  [FromBody] UpdateProjectSettingsRequest updateProjectSettingRequest)
	{
		// The command is built by hand, so the route id always sets ProjectId and only
		// ProjectTimeZone is copied from the body.
		var updateProjectSetting = new Abstractions.Commands.UpdateProjectSetting
		{
			ProjectId = projectId,
			ProjectTimeZone = updateProjectSettingRequest.ProjectTimeZone,
		};

		// Maps the command to a new instance of the same type, which needs a mapping configured
		// from UpdateProjectSetting to itself.
		var updateProjectSettings= _mapper.Map<Abstractions.Commands.UpdateProjectSetting>(updateProjectSetting);
		// The returned instance is reassigned, so the object sent to the service is the one that
		// carries the operation context.
		updateProjectSettings = updateProjectSettings.UseCommandContext(_operationContextAccessor);
		await _projectSettingsService.UpdateProjectSettingsAsync(updateProjectSettings);
		
		// A successful update gives 204 with an empty body.
		return NoContent();
	}
}
