/*
 * Exposes HTTP endpoints to create project import and export migration jobs, update a job, and
 * list jobs. The create and update actions map the request body to a command with AutoMapper and
 * attach the operation context. They then overwrite fields the body must not decide, such as the
 * project id taken from the route, before handing the command to the job service. Each action
 * returns the job DTO or paged list that the service produces.
 */
using System;
using System.Security.Principal;
using System.Threading.Tasks;
using Asp.Versioning;
using AutoMapper;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Controllers;
using UiPath.TestManagementHub.WebApiCommon.Security;

namespace UiPath.TestManagementHub.ProjectMigration.Controllers;

[ApiController]
[UiAuthorize("IsLicensedUser")]    // license validation
[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/{projectId}/migration/job")]
[OAuthAuthorize("TM.Projects")]
[ApiExplorerSettings(IgnoreApi = true)]
[EndpointSeverity(Severity.Important, logParameters: true)]
public class ProjectMigrationJobController : AuthorizableControllerBase<ProjectMigrationJobController>
{
    private readonly IProjectMigrationJobService _projectMigrationJobService;
    private readonly IOperationContextAccessor _operationContextAccessor;
    private readonly IMapper _mapper;

    public ProjectMigrationJobController(ILogger<ProjectMigrationJobController> logger, IProjectMigrationJobService projectMigrationJobService, IOperationContextAccessor operationContextAccessor, IMapper mapper) : base(logger)
    {
        _projectMigrationJobService = projectMigrationJobService;
        _operationContextAccessor = operationContextAccessor;
        _mapper = mapper;
    }

    /// <summary>
    /// Creating an import job also requires the Project.Create permission on the tenant, while the
    /// export action has no such attribute.
    /// </summary>
    [HttpPost("import/create")]
    [ProducesResponseType(201)]
    [ProducesResponseType(500)]
    [ProducesResponseType(401)]
    [HasPermissionOnTenant("Project.Create")]
    public async Task<ActionResult<ProjectMigrationJobDto>> CreateProjectImportJob([FromRoute(Name = "projectId")] Guid projectId, [FromBody] CreateProjectImportJobRequest request)
    {
        // UseCommandContext returns the command, so the assignments below apply to the object that
        // goes to the service. ProjectId always comes from the route and overrides anything the
        // mapping produced.
        var command = _mapper.Map<CreateProjectMigrationJob>(request).UseCommandContext(_operationContextAccessor);
        command.ProjectId = projectId;
        // The relative URL comes from a helper on the base controller and travels with the command
        // to the service.
        command.TMRelativeUrl = GetTestManagerRelativeUrl();

        ProjectMigrationJobDto migrationJob = await _projectMigrationJobService.CreateJobAsync(command);

        return CreatedAtAction(nameof(CreateProjectImportJob), migrationJob);
    }

    [HttpPost("export/create")]
    [ProducesResponseType(201)]
    [ProducesResponseType(500)]
    [ProducesResponseType(401)]
    public async Task<ActionResult<ProjectMigrationJobDto>> CreateProjectExportJob([FromRoute(Name = "projectId")] Guid projectId, [FromBody] CreateProjectExportJobRequest request)
    {
        // Same flow as the import action: the export request is mapped into the same
        // CreateProjectMigrationJob command type.
        var command = _mapper.Map<CreateProjectMigrationJob>(request).UseCommandContext(_operationContextAccessor);
        command.ProjectId = projectId;
        command.TMRelativeUrl = GetTestManagerRelativeUrl();

        ProjectMigrationJobDto migrationJob = await _projectMigrationJobService.CreateJobAsync(command);

        return CreatedAtAction(nameof(CreateProjectExportJob), migrationJob);
    }

    [HttpPost("update")]
    [ProducesResponseType(200)]
    [ProducesResponseType(500)]
    [ProducesResponseType(401)]
    public async Task<ActionResult<ProjectMigrationJobDto>> UpdateMigrationJob([FromRoute(Name = "projectId")] Guid projectId, [FromBody] UpdateProjectMigrationJobRequest request)
    {
        // After mapping, three values are fixed for every web update, whatever the body says.
        // SkipStatusCheck is false, the request is flagged as a web request, and the project id is
        // taken from the route.
        var command = _mapper.Map<UpdateProjectMigrationJob>(request).UseCommandContext(_operationContextAccessor);
        command.SkipStatusCheck = false;
        command.IsWebRequest = true;
        command.ProjectId = projectId;

        // Returns 200 with the updated job rather than 201, because no new resource is created.
        ProjectMigrationJobDto migrationJob = await _projectMigrationJobService.UpdateJobAsync(command);

        return Ok(migrationJob);
    }

    [HttpGet]
    [Route("/api/v{version:apiVersion}/migration/jobs")]
    [ProducesResponseType(200)]
    [ProducesResponseType(500)]
    [ProducesResponseType(401)]
    public async Task<ActionResult<PagingModelDto<ProjectMigrationJobDto>>> GetAsync([FromQuery] ProjectMigrationJobRequestModel request)
    {
        var migrationJobs = await _projectMigrationJobService.GetAsync(request);

        return Ok(migrationJobs);
    }
}
