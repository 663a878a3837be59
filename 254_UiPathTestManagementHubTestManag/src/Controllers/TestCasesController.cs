/*
 * Serves the test case endpoints under a project-scoped route, handing each request to the test
 * case service through fields and wiring inherited from TestCasesControllerBase. Read, filter,
 * project-name and export endpoints copy the route's projectId into the request model before
 * calling the service, then wrap list results with AsPagingResponse. Cloning maps the request to a
 * command, stamps it with the caller's operation context and tenant, and runs it through the
 * service.
 */
using System;
using System.Threading.Tasks;
using Asp.Versioning;
using AutoMapper;
using Microsoft.AspNetCore.JsonPatch;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.WebApiCommon.Security;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Security;

namespace UiPath.TestManagementHub.TestManagement.Controllers;

/// <summary>
/// The projectId route segment is bound into every action, so each call is tied to one project
/// through the URL rather than only through its payload.
/// </summary>
[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/{projectId}/[controller]")]
public class TestCasesController : TestCasesControllerBase
{
    /// <summary>
    /// Takes no dependencies of its own and passes them all to the base, which holds the service,
    /// context accessor and mapper used below.
    /// </summary>
    public TestCasesController(
        ILogger<TestCasesController> logger,
        ITestCaseService testCaseService,
        IOperationContextAccessor operationContextAccessor,
        IMapper mapper)
        : base(logger, testCaseService, operationContextAccessor, mapper)
    {
    }

    [HttpGet]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [StudioUsage]
    [HasPermissionOnProject(RbacPermissionNameConstants.TestCaseRead)]
    public async Task<ActionResult<PagingModelDto<TestCaseDto>>> GetTestCases([FromRoute] Guid projectId,
        [FromQuery] TestCasesRequestModel testCasesRequestModel)
    {
        // Overwrites any ProjectId that came in the query string, so the route segment always
        // decides which project is searched.
        testCasesRequestModel.ProjectId = projectId;
        var testCaseModels = await _testCaseService.GetAsync(testCasesRequestModel);
        return Ok(testCaseModels.AsPagingResponse());
    }

    [HttpPost("filtered")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [HasPermissionOnProject(RbacPermissionNameConstants.TestCaseRead)]
    public async Task<ActionResult<PagingModelDto<TestCaseDto>>> GetFilteredTestCases(
        [FromRoute] Guid projectId,
        [FromBody] TestCasesFilterRequestModel testCasesFilterRequestModel)
    {
        // The filter arrives in the body, which is why this read is a POST; the route projectId
        // still replaces the body's value.
        testCasesFilterRequestModel.ProjectId = projectId;
        var testCaseModels = await _testCaseService.GetFilteredTestCasesAsync(testCasesFilterRequestModel);
        return Ok(testCaseModels.AsPagingResponse());
    }

    [HttpPost("studioProjectNames")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    public async Task<ActionResult<PagingModelDto<string>>> GetAllStudioProjectNames(
        [FromRoute] Guid projectId,
        [FromBody] StudioProjectsFilterRequestModel studioProjectsFilterRequestModel)
    {
        studioProjectsFilterRequestModel.ProjectId = projectId;
        // Results are plain name strings, paged the same way as the test case lists.
        var studioProjectNames = await _testCaseService.GetStudioProjectNamesAsync(studioProjectsFilterRequestModel);
        return Ok(studioProjectNames.AsPagingResponse());
    }

    [HttpGet("objkey/{objKey}")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [HasPermissionOnProject(RbacPermissionNameConstants.TestCaseRead)]
    public async Task<ActionResult<TestCaseDto>> GetTestCaseByObjKeyAndProjectId(
        [FromRoute] string objKey, [FromRoute] Guid projectId)
    {
        // Looks the case up by both its key and the route project, so a key from another project
        // is not matched through this URL.
        var testCase = await _testCaseService.GetByObjKeyAndProjectIdAsync(objKey, projectId);
        return Ok(testCase);
    }

    [HttpPost("export")]
    [UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
    [HasPermissionOnProject(RbacPermissionNameConstants.TestCaseRead)]
    public async Task<ActionResult> Export([FromRoute] Guid projectId, [FromQuery(Name = "frontEndUrl")] string frontEndUrl,
        [FromQuery(Name = "projectKey")] string projectKey, [FromBody] TestCasesFilterRequestModel testCasesFilterRequestModel)
    {
        testCasesFilterRequestModel.ProjectId = projectId;
        // frontEndUrl and projectKey come from the query string and are passed through unchanged
        // to the service building the export.
        var file = await _testCaseService.GetExportableFileAsync(testCasesFilterRequestModel, frontEndUrl, projectKey);
        // Returns the bytes as a file download, using the content type and file name chosen by the
        // service.
        return File(file.FileContents, file.ContentType, file.FileName);
    }

    [HttpPost("clone")]
    [Consumes("application/json")]
    [ProducesResponseType(StatusCodes.Status201Created)]
    [UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
    [StudioUsage]
    [HasPermissionOnProject(RbacPermissionNameConstants.TestCaseCreateEdit)]
    public async Task<ActionResult> Clone([FromBody] CloneRequest<CloneTestCaseRequest> clone)
    {
        // The mapped command gets the current operation context attached before it is used.
        var cloneTestCaseCommand = _mapper.Map<CloneCommand<CloneTestCase>>(clone).UseCommandContext(_operationContextAccessor);
        // The tenant is read from the server-side operation context, not from the request body.
        cloneTestCaseCommand.TenantId = _operationContextAccessor.OperationContext.TenantKey!.Value;

        await _testCaseService.CloneAsync(cloneTestCaseCommand);

        return NoContent();
    }
}
