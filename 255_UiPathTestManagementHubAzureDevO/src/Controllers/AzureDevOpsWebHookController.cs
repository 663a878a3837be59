/*
 * Receives Azure DevOps service hook calls for work items, identified by a token in the route and
 * guarded by the AzureDevOpsTokenValid policy. The requirement and test case endpoints first ask
 * the connection service whether the token's connection has that capability. If it does, they hand
 * the raw JSON to ProcessWebHookCall, which skips test calls and dispatches created, updated and
 * deleted events to the matching entity service with the token attached. Both endpoints catch and
 * log every exception and answer 204 on every path, so the sender sees the same response whether
 * or not the call was processed. IsAlive answers 200.
 */
using System;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;
using UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands;
using UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Controllers;
using UiPath.TestManagementHub.AzureDevOps.Connector.Services;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Controllers;

[Asp.Versioning.ApiVersionNeutral]
[ApiController]
[Route("api/azuredevopsconnector")]
[Authorize(Policy = "AzureDevOpsTokenValid")]
[ProducesResponseType(StatusCodes.Status401Unauthorized)]
[EndpointSeverity(Common.Enums.Severity.Trace, useInnerExceptions: true)]
public class AzureDevOpsWebHookController : AuthorizableControllerBase<AzureDevOpsWebHookController>
{
    private readonly IAzureDevOpsConnectionService _azureDevOpsConnectionService;
    private readonly IMapper _mapper;
    private readonly IAzureDevOpsRequirementService _requirementService;
    private readonly IAzureDevOpsTestCaseService _testCaseService;

    public AzureDevOpsWebHookController(ILogger<AzureDevOpsWebHookController> logger,
        IAzureDevOpsConnectionService azureDevOpsConnectionService, IMapper mapper,
        IAzureDevOpsRequirementService requirementService, IAzureDevOpsTestCaseService testCaseService) : base(logger)
    {
        _azureDevOpsConnectionService = azureDevOpsConnectionService;
        _mapper = mapper;
        _requirementService = requirementService;
        _testCaseService = testCaseService;
    }
    
    [HttpPost]
    [Route("{token}/requirements")]
    public async Task<ActionResult> Requirement([FromRoute(Name = "token")] string token, [FromBody] JObject request)
    {
        try
        {
            // The capability is looked up by token. A connection without requirement sync gets a
            // 204 and nothing is processed.
            var hasRequirementCapability = await _azureDevOpsConnectionService.CheckRequirementCapabilityByTokenAsync(token);

            if (!hasRequirementCapability)
            {
                return NoContent();
            }

            // The generic arguments choose the requirement DTO and the plain create and update
            // command types for this endpoint.
            await ProcessWebHookCall<AzureDevOpsRequirementDto, CreateAzureDevOpsEntity, UpdateAzureDevOpsEntity>(_requirementService, token, request);
        }
        catch (Exception e)
        {
            // The error is only logged; the request still ends in 204 below.
            _logger.LogError($"Error when processing AzureDevOps webhook invocation: {e}");
        }

        return NoContent();
    }

    [HttpPost]
    [Route("{token}/testcases")]
    public async Task<ActionResult> TestCase([FromRoute(Name = "token")] string token, [FromBody] JObject request)
    {
        try
        {
            // Same gate as Requirement, but checks the test case capability of the token's
            // connection.
            var hasTestCaseCapability = await _azureDevOpsConnectionService.CheckTestCaseCapabilityByTokenAsync(token);

            if (!hasTestCaseCapability)
            {
                return NoContent();
            }
            
            // Test cases use the automated create and update command types, which satisfy
            // ProcessWebHookCall's constraints.
            await ProcessWebHookCall<AzureDevOpsTestCaseDto, CreateAutomatedAzureDevOpsEntity, UpdateAutomatedAzureDevOpsEntity>(_testCaseService, token, request);
        }
        catch (Exception e)
        {
            _logger.LogError($"Error when processing AzureDevOps webhook invocation: {e}");
        }

        return NoContent();
    }

    private async Task ProcessWebHookCall<TDto, TCreateEntity, TUpdateEntity>(IAzureDevOpsEntityService<TDto> entityService, string token, JObject request)
        where TCreateEntity : CreateAzureDevOpsEntity 
        where TUpdateEntity : UpdateAzureDevOpsEntity 
    {
        // First read into the generic WebHookDto only to get the event type and the test-call
        // check. The payload is deserialized again below into the shape that event needs.
        var webHookInfo = request.ToObject<WebHookDto>();
        // A body that deserializes to null gives null here, not false, so it is skipped along with
        // test calls.
        if (webHookInfo?.IsTestCall(webHookInfo.Id) == false)
        {
            // Event types other than these three match no case and are ignored.
            switch (webHookInfo.EventType)
            {
                case "workitem.created":
                    // Created and deleted events share the string-typed payload shape; updated
                    // events use FieldUpdateDto.
                    var webHookCreated = request.ToObject<WorkItemWebHookDto<string>>()!;
                    var createTestCaseCommand = _mapper.Map<TCreateEntity>(webHookCreated);
                    // The route token is copied onto the mapped command because the webhook body
                    // itself does not carry it.
                    createTestCaseCommand.Token = token;
                    await entityService.CreateAzureDevOpsEntityAsync(createTestCaseCommand);
                    break;
                case "workitem.updated":
                    var webHookUpdated = request.ToObject<WorkItemWebHookDto<FieldUpdateDto>>()!;
                    var updateTestCaseCommand = _mapper.Map<TUpdateEntity>(webHookUpdated);
                    updateTestCaseCommand.Token = token;
                    // Updates go through an upsert rather than a plain update, so the entity
                    // service receives work item updates through the same call whether or not the
                    // item already exists.
                    await entityService.UpsertAzureDevOpsEntityAsync(updateTestCaseCommand);
                    break;
                case "workitem.deleted":
                    var webHookDeleted = request.ToObject<WorkItemWebHookDto<string>>()!;
                    var deleteTestCaseCommand = _mapper.Map<DeleteAzureDevOpsEntity>(webHookDeleted);
                    deleteTestCaseCommand.Token = token;
                    await entityService.DeleteAzureDevOpsEntityAsync(deleteTestCaseCommand);
                    break;
            }
        }
    }

    [HttpGet]
    [Route("{token}/isalive")]
    public ActionResult IsAlive([FromRoute(Name = "token")] string token)
    {
        // The token is not checked here beyond the controller's authorization policy; a request
        // that passes it always gets 200.
        return Ok();
    }
}
