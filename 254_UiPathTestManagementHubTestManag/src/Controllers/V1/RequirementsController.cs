/*
 * Provides the deprecated version 1.0 requirement endpoints: a paged query, and an action that
 * links test cases to a requirement. The query binds RequirementsRequestModel from the query
 * string, passes it to IRequirementService, and converts the paging model it gets back with
 * AsPagingResponse. Assignment maps the body to an AssignTestCasesToRequirement command, attaches
 * the operation context, sets the requirement id from the route, and hands the command to the
 * service.
 */
using Asp.Versioning;
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Controllers;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.Common.Security;

namespace UiPath.TestManagementHub.TestManagement.Controllers.V1;

/// <summary>
/// No action here carries HasPermissionOnProject, unlike TestStepsControllerBase. Access rests on
/// the IsUser policy and the TM.Requirements scope, and assignment also requires the licensed-user
/// policy.
/// </summary>
[UiAuthorize("IsUser")]
[OAuthAuthorize("TM.Requirements")]
[ApiVersion("1.0", Deprecated = true)]
[Route("api/[controller]")]
[ApiController]
[Obsolete]
[EndpointSeverity(TestManagementHub.Common.Enums.Severity.LowCritical, true)]
public class RequirementsController(
    ILogger<RequirementsController> logger, 
    IRequirementService requirementService,
    IOperationContextAccessor operationContextAccessor,
    IMapper mapper
    ) : AuthorizableControllerBase<RequirementsController>(logger)
{
    private readonly IRequirementService _requirementService = requirementService;
    /// <summary>
    /// The accessor and the mapper are stored without null checks and are used only by
    /// AssignTestCases.
    /// </summary>
    private readonly IOperationContextAccessor _operationContextAccessor = operationContextAccessor;
    private readonly IMapper _mapper = mapper;

    [HttpGet]
    [Produces("application/json")]
    [ProducesResponseType(200)]
    public async Task<ActionResult<Common.Paging.PagingModel<RequirementDto>>> GetRequirements([FromQuery] RequirementsRequestModel requirementsRequestModel)
    {
        var pagingModel = await _requirementService.GetAsync(requirementsRequestModel);
        return Ok(pagingModel.AsPagingResponse());;
    }
    
    /// <response code="204">No Content</response>
    [UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
    [HttpPost("{id}/assigntestcases")]
    [Consumes("application/json")]
    [ProducesResponseType(204)]
    [ProducesResponseType(404)]
    public async Task<ActionResult> AssignTestCases(Guid id, [FromBody] AssignTestCasesToRequirementRequest assignTestCases)
    {
        var command = _mapper.Map<AssignTestCasesToRequirement>(assignTestCases).UseCommandContext(_operationContextAccessor);
        // RequirementId is set from the route after mapping. The route therefore decides which
        // requirement receives the test cases, whatever the mapping produced.
        command.RequirementId = id;
        await _requirementService.AssignTestCaseAsync(command);
        return NoContent();
    }
}
