/*
 * Exposes HTTP endpoints under a project-scoped, version 2.0 route for reading, creating,
 * changing, reordering and deleting test steps, and for creating steps in bulk from a task capture
 * recording. The concrete TestStepsController only carries the route and version and passes its
 * dependencies to TestStepsControllerBase, which holds every action. Write actions map the request
 * body to a command with AutoMapper or build the command directly, attach the operation context
 * through UseCommandContext, and hand the command to ITestStepService. Only the recording import
 * goes through ITestStepFacade instead. Reads call the service and wrap its result in 200 OK.
 */
using Asp.Versioning;
using AutoMapper;
using Microsoft.AspNetCore.JsonPatch;
using Microsoft.AspNetCore.Mvc;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Controllers;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Security;
using UiPath.TestManagementHub.Common.Security;

namespace UiPath.TestManagementHub.TestManagement.Controllers;

/// <summary>
/// The {projectId} segment is part of every action's route, and each action carries its own
/// HasPermissionOnProject requirement. Create also copies projectId back into the Location URL.
/// </summary>
[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/{projectId}/[controller]")]
public class TestStepsController : TestStepsControllerBase
{
    /// <summary>
    /// Adds no actions of its own. The route and version attributes sit on this concrete type,
    /// every action is inherited from the abstract base, and each dependency is passed to the base
    /// unchanged.
    /// </summary>
    public TestStepsController(
        ILogger<TestStepsController> logger,
        ITestStepService  testStepService,
        ITestStepFacade   testStepFacade,
        IOperationContextAccessor  operationContextAccessor,
        IMapper mapper
    ) : base(logger,testStepService,testStepFacade,operationContextAccessor,mapper)
    {
    }
}

/// <summary>
/// These attributes apply to every inherited action: the IsUser UI policy, the TM.TestCases OAuth
/// scope, and the 400, 401 and 500 response declarations. The write actions also require the
/// licensed-user policy.
/// </summary>
[UiAuthorize("IsUser")]
[OAuthAuthorize("TM.TestCases")]
[ApiController]
[ProducesResponseType(400)]
[ProducesResponseType(401)]
[ProducesResponseType(500)]
[EndpointSeverity(TestManagementHub.Common.Enums.Severity.Critical, true)]
public abstract class TestStepsControllerBase(
    ILogger<TestStepsControllerBase> logger, 
    ITestStepService  testStepService,
    ITestStepFacade   testStepFacade,
    IOperationContextAccessor  operationContextAccessor,
    IMapper mapper
) : AuthorizableControllerBase<TestStepsControllerBase>(logger)
{
    /// <summary>
    /// The service, the facade and the context accessor throw ArgumentNullException at construction
    /// when null, while the mapper is stored as given without a check.
    /// </summary>
    private readonly ITestStepService _testStepService = testStepService ?? throw new ArgumentNullException(nameof(testStepService));
    private readonly ITestStepFacade _testStepFacade = testStepFacade ?? throw new ArgumentNullException(nameof(testStepFacade));
    private readonly IOperationContextAccessor _operationContextAccessor = operationContextAccessor ?? throw new ArgumentNullException(nameof(operationContextAccessor));
    private readonly IMapper _mapper = mapper;

    [HttpGet("{id}")]
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    [HasPermissionOnProject("TestCase.Read")]
    public async Task<ActionResult<TestStepDto>> GetById(Guid id)
    {
        var testSuites = await _testStepService.GetByIdAsync(id);
        return Ok(testSuites);
    }

    [HttpGet("testcase/{id}")]
    [ProducesResponseType(200)]
    [HasPermissionOnProject("TestCase.Read")]
    public async Task<ActionResult<List<TestStepDto>>> GetTestStepsByTestCase(Guid id)
    {
        var testStepDtos =await _testStepService.GetByTestCaseIdAsync(id); 
        return Ok(testStepDtos);
    }

    /// <summary>
    /// Returns the service's answer to whether the test case has any steps, so a client can check
    /// this without fetching the whole list.
    /// </summary>
    [HttpGet("testcase/{testCaseId}/any")]
    [ProducesResponseType(typeof(bool), 200)]
    [HasPermissionOnProject("TestCase.Read")]
    public async Task<ActionResult<List<TestStepDto>>> GetTestCaseHasTestSteps(Guid testCaseId)
    {
        var result =await _testStepService.GetHasTestStepsByTestCaseAsync(testCaseId); 
        return Ok(result);
    }

    /// <response code="201">Created</response>
    [UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
    [HttpPost]
    [Consumes("application/json")]
    [ProducesResponseType(201)]
    [HasPermissionOnProject("TestCase.Create_Edit")]
    public async Task<ActionResult<TestStepDto>> Create([FromBody] CreateTestStepRequest create, [FromRoute] Guid projectId)
    {
        // The mapped command gets the current operation context attached before it reaches the
        // service. Every write action here follows this order: build or map the command, then call
        // UseCommandContext, then call the service.
        var command = _mapper.Map<CreateTestStep>(create).UseCommandContext(_operationContextAccessor);
        var testStepDto = await _testStepService.CreateAsync(command);
        // CreatedAtAction builds the Location header from the GetById route, so it needs both the
        // new step's id and the route's projectId. For project P and new step S, the header points
        // at GetById for S under P.
        return CreatedAtAction(nameof(GetById), new {id = testStepDto.Id, projectId }, testStepDto);
    }

    /// <response code="204">No Content</response>
    [UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
    [HttpPut("{id}")]
    [Consumes("application/json")]
    [ProducesResponseType(204)]
    [ProducesResponseType(404)]
    [HasPermissionOnProject("TestCase.Create_Edit")]
    public async Task<ActionResult<TestStepDto>> Update(Guid id, [FromBody] UpdateTestStepRequest  update)
    {
        var command = _mapper.Map<UpdateTestStep>(update).UseCommandContext(_operationContextAccessor);
        // The route id is written after mapping, so it replaces whatever the mapping left in Id.
        command.Id = id;
        await _testStepService.UpdateAsync(command);
        return NoContent();
    }
        
    /// <response code="204">No Content</response>
    [UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
    [HttpPatch("{id}")]
    [Consumes("application/json")]
    [ProducesResponseType(204)]
    [ProducesResponseType(404)]
    [HasPermissionOnProject("TestCase.Create_Edit")]
    public async Task<ActionResult<TestStepDto>> Patch(Guid id, [FromBody] JsonPatchDocument<TestStepDto> patch)
    {
        // Patch needs no mapping: the JSON Patch document, typed against TestStepDto, is handed to
        // PatchAsync unchanged inside the command.
        var command = new Patch<TestStepDto>
        {
            Id=id,
            PatchDocument = patch,
        }.UseCommandContext(_operationContextAccessor);
        await _testStepService.PatchAsync(command);
        return NoContent();
    }

        
    /// <response code="204">No Content</response>
    [UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
    [HttpDelete("{id}")]
    [Consumes("application/json")]
    [ProducesResponseType(204)]
    [ProducesResponseType(404)]
    [HasPermissionOnProject("TestCase.Create_Edit")]
    public async Task<ActionResult> Delete(Guid id)
    {
        // The route id is the only input, so the command is built directly instead of being mapped
        // from a body.
        var deleteTestStep = new DeleteTestStep
        {
            Id = id,
        }.UseCommandContext(_operationContextAccessor);
        await _testStepService.DeleteAsync(deleteTestStep);
        return NoContent();
    }

    /// <response code="204">No Content</response>
    [UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
    [HttpPost("{id}/setposition")]
    [Consumes("application/json")]
    [ProducesResponseType(204)]
    [ProducesResponseType(404)]
    [HasPermissionOnProject("TestCase.Create_Edit")]
    public async Task<ActionResult<TestStepDto>> MoveToPositionAsync(Guid id, [FromBody] MoveTestStepToPositionRequest moveTestStepToPosition)
    {
        var command = _mapper.Map<MoveTestStepToPosition>(moveTestStepToPosition).UseCommandContext(_operationContextAccessor);
        // As in Update, the route id is set on the command after the requested position has been
        // mapped from the body.
        command.Id = id;
        await _testStepService.MoveToPositionAsync(command);
        return NoContent();
    }

    [UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
    [HttpPost("createfromtaskcapturerecording")]
    [Consumes("application/json")]
    [ProducesResponseType(typeof(int), 200)]
    [ProducesResponseType(404)]
    [HasPermissionOnProject("TestCase.Create_Edit")]
    public async Task<ActionResult<int>> CreateFromTaskCaptureRecording([FromBody] CreateStepsFromTaskCaptureRecordingRequest createSteps)
    {
        var command = _mapper.Map<CreateStepsFromTaskCaptureRecording>(createSteps).UseCommandContext(_operationContextAccessor);
        // Recording imports go through the facade rather than the service. The response is 200
        // with the count the facade reports as saved, not a created resource.
        var savedStepCount = await _testStepFacade.CreateFromTaskCaptureRecordingAsync(command);
        return Ok(savedStepCount);
    }
}
