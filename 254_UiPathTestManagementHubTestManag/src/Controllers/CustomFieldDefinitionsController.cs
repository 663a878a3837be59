/*
 * Serves the version 2.0 custom field definition endpoints for a project and adds a paged listing
 * on top of the base controller's actions. The list action copies the route's project id into the
 * query model. It then converts the service's result into a paging response.
 */
using UiPath.TestManagementHub.TestManagement.Services;
using AutoMapper;
using Microsoft.Extensions.Logging;
using Asp.Versioning;
using Microsoft.AspNetCore.Mvc;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Controllers;

[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/{projectId}/[controller]")]
public class CustomFieldDefinitionsController : CustomFieldDefinitionsControllerBase
{
    public CustomFieldDefinitionsController(
        ILogger<CustomFieldDefinitionsController> logger
        , ICustomFieldDefinitionService customFieldDefinitionService
        , WebApiCommon.IOperationContextAccessor operationContextAccessor
        , IMapper mapper
    ) : base(logger, customFieldDefinitionService, operationContextAccessor, mapper)
    {
    }

    [HttpGet]
    [Produces("application/json")]
    [ProducesResponseType(200)]
    public async Task<ActionResult<PagingModelDto<CustomFieldDefinitionDto>>> Get(
        [FromRoute] Guid projectId,
        [FromQuery] CustomFieldDefinitionRequestModel customFieldDefinitionRequest)
    {
        // The route value overwrites any ProjectId sent in the query string, so a listing always
        // covers the project named in the URL.
        customFieldDefinitionRequest.ProjectId = projectId;

        var results = await _customFieldDefinitionService.GetAsync(customFieldDefinitionRequest);
        return Ok(results.AsPagingResponse());
    }
}
