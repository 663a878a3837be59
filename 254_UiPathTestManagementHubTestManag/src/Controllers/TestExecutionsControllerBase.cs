/*
 * Holds the shared actions for test executions: lookup by id, creation, setting the reporting
 * date, starting, finishing, and single or bulk deletion. Class-level attributes require an
 * authenticated user and the TM.TestExecutions OAuth scope, while per-action attributes add
 * licensed-user and project permission checks. Writes are turned into commands stamped with the
 * caller's operation context, and each action then goes to either the execution service or the
 * execution facade. Derived controllers get QueryTestExecutions to map paging input, validate it
 * and run a query they choose.
 */
using UiPath.TestManagementHub.Common.Paging;
using System;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Controllers;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.TestManagement.Validators;
using FluentValidation;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.WebApiCommon.Security;
using Microsoft.Extensions.Logging;
using System.ComponentModel;
using UiPath.TestManagementHub.Common.Security;
using UiPath.TestManagementHub.Common;

namespace UiPath.TestManagementHub.TestManagement.Controllers;

[UiAuthorize(TMHPolicies.TmhPolicyIsUser)]
[OAuthAuthorize("TM.TestExecutions")]
[ApiController]
[ProducesResponseType(StatusCodes.Status400BadRequest)]
[ProducesResponseType(StatusCodes.Status401Unauthorized)]
[ProducesResponseType(StatusCodes.Status500InternalServerError)]
[EndpointSeverity(UiPath.TestManagementHub.Common.Enums.Severity.Low, true)]
public abstract class TestExecutionsControllerBase : AuthorizableControllerBase<TestExecutionsControllerBase>
{
    protected readonly ITestExecutionService _testExecutionService;
    /// <summary>
    /// Create, start and finish go through this facade; reads, reporting date and deletes go
    /// through _testExecutionService.
    /// </summary>
    protected readonly ITestExecutionFacade _testExecutionFacade;
    protected readonly IOperationContextAccessor _operationContextAccessor;
    protected readonly IMapper _mapper;

    protected TestExecutionsControllerBase(ILogger<TestExecutionsControllerBase> logger,
        ITestExecutionService testExecutionService,
        ITestExecutionFacade testExecutionFacade,
        IOperationContextAccessor operationContextAccessor,
        IMapper mapper) : base(logger)
    {
        _testExecutionService = testExecutionService;
        // Only the facade is null-checked here; a null facade fails at construction rather than on
        // the first start or finish call.
        _testExecutionFacade = testExecutionFacade ?? throw new ArgumentNullException(nameof(testExecutionFacade));
        _operationContextAccessor = operationContextAccessor;
        _mapper = mapper;
    }

    [HttpGet("{id}")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [SapSolManUsage]
    [Description("Used by SAP SolMan - breaking change from 20.4")]
    [HasPermissionOnProject(RbacPermissionNameConstants.TestExecutionRead)]
    public async Task<ActionResult<TestExecutionDto>> GetById(Guid id)
    {
        var testExecution = await _testExecutionService.GetByIdAsync(id);
        
        return Ok(testExecution);
    }

    [HttpGet("{id}/withstats")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [HasPermissionOnProject(RbacPermissionNameConstants.TestExecutionRead)]
    public async Task<ActionResult<TestExecutionWithStatsDto>> GetByIdWithStats(Guid id)
    {
        // Same lookup as GetById, but returns the variant that also carries statistics.
        var testExecution = await _testExecutionService.GetByIdWithStatsAsync(id);
        return Ok(testExecution);
    }

    [HttpPost]
    [Consumes("application/json")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status201Created)]
    [UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
    [HasPermissionOnProject(RbacPermissionNameConstants.TestExecutionCreateEdit)]
    public async Task<ActionResult> Create(
        [FromBody] CreateTestExecutionRequest create)
    {
        // Maps the request to a command and attaches the caller's operation context before the
        // facade creates the execution.
        var command = _mapper.Map<CreateTestExecution>(create).UseCommandContext(_operationContextAccessor);
        var testExecutionDto = await _testExecutionFacade.CreateTestExecutionAsync(command);

        // Replies 201 with the created execution in the body and a Location pointing at GetById,
        // with both id and projectId given as route values for building that URL.
        return CreatedAtAction(nameof(GetById), new { id = testExecutionDto.Id, projectId = testExecutionDto.ProjectId }, testExecutionDto);
    }

    [HttpPost("{id}/setreportingdate")]
    [Consumes("application/json")]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
    [HasPermissionOnProject(RbacPermissionNameConstants.TestExecutionCreateEdit)]
    public async Task<ActionResult> SetReportingDate(Guid id,
        [FromBody] SetReportingDateRequest setReportingDate)
    {
        var command = _mapper.Map<SetReportingDate>(setReportingDate).UseCommandContext(_operationContextAccessor);

        // Set after mapping so the id in the URL always wins over anything the mapped body put
        // there.
        command.TestExecutionId = id;
        await _testExecutionService.SetReportingDateAsync(command);

        return NoContent();
    }

    [HttpPost("{id}/start")]
    [Consumes("application/json")]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
    [HasPermissionOnProject(RbacPermissionNameConstants.ManualExecute)]
    public async Task<ActionResult> Start(Guid id)
    {
        // AllowExternalEntity is fixed to false for requests coming through this endpoint; the
        // caller cannot change it.
        var startTestExecution = new StartTestExecution { Id = id, AllowExternalEntity = false }
            .UseCommandContext(_operationContextAccessor);

        await _testExecutionFacade.StartTestExecutionAsync(startTestExecution);

        return NoContent();
    }

    [HttpPost("{id}/finish")]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
    [HasPermissionOnProject(RbacPermissionNameConstants.ManualExecute)]
    public async Task<ActionResult> Finish(Guid id)
    {
        // Built like Start, with AllowExternalEntity fixed to false, and needs ManualExecute
        // permission rather than create/edit.
        var finishTestExecution = new FinishTestExecution { Id = id, AllowExternalEntity = false }
            .UseCommandContext(_operationContextAccessor);

        await _testExecutionFacade.FinishTestExecutionAsync(finishTestExecution);

        return NoContent();
    }

    [HttpDelete("{id}")]
    [UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [HasPermissionOnProject(RbacPermissionNameConstants.TestExecutionDelete)]
    public async Task<ActionResult> Delete(
        Guid id)
    {
        var deleteTestExecution = new DeleteTestExecution() { Id = id }.UseCommandContext(_operationContextAccessor);
        // Logs the full command, including its attached context, before the delete runs.
        _logger.LogInformation($"{nameof(DeleteTestExecution)} {deleteTestExecution}");

        await _testExecutionService.DeleteAsync(deleteTestExecution);

        return NoContent();
    }
    
    /// <summary>
    /// A POST on a separate "delete" path carries a body of ids, which the single-id DELETE route
    /// cannot.
    /// </summary>
    [HttpPost("delete")]
    [Consumes("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
    [SwaggerOperation(summary: "Use this endpoint to delete multiple test executions.", description: "The number of test executions has an upper limit of {MaxObjectCountPerRequest} per request.")]
    [HasPermissionOnProject(RbacPermissionNameConstants.TestExecutionDelete)]
    public async Task<ActionResult> Delete([FromBody] BulkDeleteRequestDto bulkReqPayload)
    {
        // Returns 200 with the service's bulk result, unlike the single delete which answers 204
        // with no body.
        var bulkDeleteResult = await _testExecutionService.BulkDeleteAsync(bulkReqPayload);

        return Ok(bulkDeleteResult);
    }

    /// <summary>
    /// Shared query path: derived actions pass their own projectId or testSetId (either may be
    /// null) and a queryFunc that picks the service call, and get back a paging response.
    /// </summary>
    protected async Task<PagingModelDto<T>> QueryTestExecutions<T>(Guid? projectId, Guid? testSetId, PagingSortingSearchRequestModel requestModel, Func<TestExecutionsRequestModel, Task<PagingModel<T>>> queryFunc)
    {
        var testExecutionsRequestModel = _mapper.Map<TestExecutionsRequestModel>(requestModel);
        // The ids are assigned after mapping so they replace whatever the mapping put there, and
        // before validation so the validator checks them too.
        testExecutionsRequestModel.ProjectId = projectId;
        testExecutionsRequestModel.TestSetId = testSetId;

        // ValidateAndThrow throws FluentValidation's ValidationException on invalid input, so
        // queryFunc never runs with a model that fails the rules.
        new TestExecutionsRequestModelValidator().ValidateAndThrow(testExecutionsRequestModel);

        var testExecutionsModel = await queryFunc(testExecutionsRequestModel);

        // The service's PagingModel is converted into the PagingModelDto shape returned to
        // clients.
        return testExecutionsModel.AsPagingResponse();
    }
}
