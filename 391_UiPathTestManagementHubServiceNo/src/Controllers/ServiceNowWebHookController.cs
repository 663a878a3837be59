/*
 * Receives ServiceNow webhook calls for requirements and test cases, each identified by a token in
 * the URL, and turns them into create, update or delete commands. Each endpoint first asks the
 * connection service whether the token's connection has the matching capability.
 * ProcessWebHookCall then deserializes the body, maps it by its event type and copies the token
 * onto the command. Errors from the capability check or the processing are logged and swallowed,
 * so once a call passes authorization it gets 204 No Content whether or not the event was applied.
 */
using Asp.Versioning;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;
using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.DTOs;
using UiPath.TestManagementHub.ServiceNow.Connector.Services;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using static Microsoft.AspNetCore.Http.StatusCodes;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Controllers;

[ApiVersionNeutral]
[Route("api/servicenowconnector")]
[ApiController]
[Authorize(Policy = "ServiceNowTokenValid")]
[ProducesResponseType(Status401Unauthorized)]
[EndpointSeverity(Severity.Error, true)]
public class ServiceNowWebHookController : ControllerBase
{
    private readonly ILogger<ServiceNowWebHookController> _logger;
    private readonly IServiceNowConnectionService _connectionService;
    private readonly IMapper _mapper;
    private readonly IServiceNowRequirementService _requirementService;
    private readonly IServiceNowTestCaseService _testCaseService;

    public ServiceNowWebHookController(
        ILogger<ServiceNowWebHookController> logger,
        IServiceNowConnectionService connectionService,
        IMapper mapper,
        IServiceNowRequirementService requirementService,
        IServiceNowTestCaseService testCaseService)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _connectionService = connectionService ?? throw new ArgumentNullException(nameof(connectionService));
        _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        _requirementService = requirementService ?? throw new ArgumentNullException(nameof(requirementService));
        _testCaseService = testCaseService ?? throw new ArgumentNullException(nameof(testCaseService));
    }
    
    [HttpPost("{token}/requirements")]
    public async Task<ActionResult> Requirement(
        [FromRoute(Name = "token")] string token,
        [FromBody] JObject request)
    {
        try
        {
            // When the connection lacks the requirement capability, the call is acknowledged with
            // 204 and nothing is processed.
            var hasRequirementCapability = await _connectionService.CheckRequirementCapabilityByTokenAsync(token);
            if (!hasRequirementCapability)
            {
                return NoContent();
            }
            
            await ProcessWebHookCall<ServiceNowRequirementDto, CreateEntity, UpdateEntity>(
                _requirementService, token, request);
        }
        catch (Exception e)
        {
            // The exception is logged through its string form inside the message text rather than
            // as the exception argument.
            _logger.LogError($"Error when processing ServiceNow webhook invocation: {e}");
        }

        return NoContent();
    }
    
    [HttpPost("{token}/testcases")]
    public async Task<ActionResult> TestCase(
        [FromRoute(Name = "token")] string token,
        [FromBody] JObject request)
    {
        try
        {
            // Same gate as for requirements, but checking the test-case capability.
            var hasTestCaseCapability = await _connectionService.CheckTestCaseCapabilityByTokenAsync(token);
            if (!hasTestCaseCapability)
            {
                return NoContent();
            }
            
            await ProcessWebHookCall<ServiceNowTestCaseDto, CreateEntity, UpdateEntity>(
                _testCaseService, token, request);
        }
        catch (Exception e)
        {
            _logger.LogError($"Error when processing ServiceNow webhook invocation: {e}");
        }

        return NoContent();
    }

    /// <summary>
    /// Does no work and returns 200; reaching it means routing and the class-level
    /// ServiceNowTokenValid policy accepted the request.
    /// </summary>
    [HttpPost("{token}/isalive")]
    public ActionResult IsAlive([FromRoute(Name = "token")] string token)
    {
        return Ok();
    }

    /// <summary>
    /// The constraints guarantee that the mapped create and update commands expose Token. Deletes
    /// always map to DeleteEntity, whatever the type arguments are.
    /// </summary>
    private async Task ProcessWebHookCall<TDto, TCreateEntity, TUpdateEntity>(IServiceNowEntityService<TDto> entityService, string token, JObject request)
        where TCreateEntity : CreateEntity
        where TUpdateEntity : UpdateEntity
    {
        var webHookDto = request.ToObject<ServiceNowWebHookDto>();
        // Matching is exact and case-sensitive: any other value, such as "Create" or null, matches
        // no case and the call ends without action.
        switch (webHookDto.EventType)
        {
            case "create":
                var createCommand = _mapper.Map<TCreateEntity>(webHookDto);
                createCommand.Token = token;
                await entityService.CreateEntityAsync(createCommand);
                break;
            case "update":
                var updateCommand = _mapper.Map<TUpdateEntity>(webHookDto);
                updateCommand.Token = token;
                await entityService.UpdateEntityAsync(updateCommand);
                break;
            case "delete":
                var deleteCommand = _mapper.Map<DeleteEntity>(webHookDto);
                deleteCommand.Token = token;
                await entityService.DeleteEntityAsync(deleteCommand);
                break;
        }
    }
}
