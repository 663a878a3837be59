/*
 * Exposes insights reporting over HTTP under a versioned, project-scoped route, with each action
 * passing its input to IInsightsService and wrapping the result. Creating a request maps the body
 * into a CreateInsightsRequest command, attaches the operation context and the test manager
 * relative URL, and returns the stored request as InsightsRequestDto. Download sends the generated
 * file, report returns its data, and the filtered POST returns a page of requests. All actions
 * share the mapper, context accessor and service injected once in the constructor.
 */
using AutoMapper;
using Asp.Versioning;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.WebApiCommon.Controllers;
using UiPath.TestManagementHub.Reporting.Abstractions.Commands;
using UiPath.TestManagementHub.Reporting.Abstractions.DTOs;
using UiPath.TestManagementHub.Reporting.Abstractions.RequestModels;
using UiPath.TestManagementHub.Reporting.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.Reporting.Controllers
{
    /// <summary>
    /// These class-level attributes apply to every action: licensed-user and OAuth checks, the
    /// InsightsEnabled feature gate, and IgnoreApi, which keeps these endpoints out of API
    /// descriptions such as generated OpenAPI documents.
    /// </summary>
    [ApiController]
    [UiAuthorize("IsLicensedUser")]
    [OAuthAuthorize("Forbidden")]
    [ProducesResponseType((int)System.Net.HttpStatusCode.OK)]
    [ProducesResponseType((int)System.Net.HttpStatusCode.Unauthorized)]
    [ProducesResponseType((int)System.Net.HttpStatusCode.Forbidden)]
    [ProducesResponseType((int)System.Net.HttpStatusCode.InternalServerError)]
    [FeatureEnabled("InsightsEnabled")]
    [EndpointSeverity(Severity.Debug)]
    [ApiVersion("2.0")]
    [Route("api/v{version:apiVersion}/{projectId}/[controller]")]
    [ApiExplorerSettings(IgnoreApi = true)]
    public class InsightsController : AuthorizableControllerBase<InsightsController>
    {
        private readonly IMapper _mapper;
        private readonly IOperationContextAccessor _operationContextAccessor;
        private readonly IInsightsService _insightsService;

        public InsightsController(
                ILogger<InsightsController> logger,
                IMapper mapper,
                IOperationContextAccessor operationContextAccessor,
                IInsightsService insightsService)
            : base(logger)
        {
            _mapper = mapper;
            _operationContextAccessor = operationContextAccessor;
            _insightsService = insightsService;
        }

        [HttpPost]
        public async Task<ActionResult<InsightsRequestDto>> GenerateInsightsAsync([FromBody] InsightsRequestModel request)
        {
            var command = _mapper.Map<CreateInsightsRequest>(request).UseCommandContext(_operationContextAccessor);
            // This is set after mapping, so it replaces anything the mapper put in RelativeUrl.
            command.RelativeUrl = GetTestManagerRelativeUrl();
			var insightsRequest = await _insightsService.CreateInsightsRequestAsync<InsightsRequestDto>(command);
            return Ok(insightsRequest);
        }
        [HttpGet("{id}/download")]
        public async Task<IActionResult> DownloadInsightsReportAsync([FromRoute] Guid id)
        {
            var downloadDto = await _insightsService.DownloadInsightsReportAsync(id);
            // With response buffering turned off, the file contents go to the client as they are
            // written instead of being collected in memory first.
            HttpContext.Features.Get<IHttpResponseBodyFeature>().DisableBuffering();
            // The generic octet-stream type and the file name make the response a download named
            // after the stored report.
            return File(downloadDto.Contents, "application/octet-stream", downloadDto.FileName);
        }
        [HttpGet("{id}/report")]
        public async Task<ActionResult<InsightsReportDto>> GetInsightsReportAsync([FromRoute] Guid id)
        {
            var output = await _insightsService.GetInsightsReportAsync(id);
            return Ok(output);
        }

        [HttpPost("filtered")]
        public async Task<ActionResult<PagingModelDto<InsightsRequestDto>>> GetInsightsRequestsAsync([FromBody] InsightsFilteredRequestModel requestModel)
        {
            var insights = await _insightsService.GetInsightsRequestsAsync<InsightsRequestDto>(requestModel);
            // AsPagingResponse reshapes the service result into the PagingModelDto that the
            // signature promises.
            return Ok(insights.AsPagingResponse());
        }
    }
}
