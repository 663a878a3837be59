/*
 * Exposes project-scoped HTTP endpoints for requirements under a versioned route that carries the
 * project id. Each action checks a project permission through attributes. It then hands off to the
 * requirement service, or to the defect facade for linked defects, and wraps the result in an HTTP
 * response. The requirement service, mapper and operation context accessor come from
 * RequirementsControllerBase; only the defect facade is held here. Actions that take a request
 * model first overwrite its project id with the route value, so a project id sent in the query or
 * body is replaced.
 */
using Asp.Versioning;
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Extensions;
using UiPath.TestManagementHub.WebApiCommon.Security;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Security;

namespace UiPath.TestManagementHub.TestManagement.Controllers
{
    [ApiVersion("2.0")]
    [Route("api/v{version:apiVersion}/{projectId}/[controller]")]
    public class RequirementsController : RequirementsControllerBase
    {
        /// <summary>
        /// Used only by the related-defects endpoint; every other action goes through the
        /// requirement service held by the base class.
        /// </summary>
        private readonly IDefectFacade _defectFacade;

        public RequirementsController(
            ILogger<RequirementsController> logger,
            IRequirementService requirementService,
            IDefectFacade defectFacade,
            IOperationContextAccessor operationContextAccessor,
            IMapper mapper) : base(logger, requirementService, operationContextAccessor, mapper)
        {
            _defectFacade = defectFacade;
        }

        [HttpGet]
        [HasPermissionOnProject("Requirement.Read")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        public async Task<ActionResult<Common.Paging.PagingModel<RequirementDto>>> GetRequirements([FromRoute] Guid projectId,
            [FromQuery] RequirementsRequestModel requirementsRequestModel)
        {
            // Overwrites whatever ProjectId the query string bound, so paging is limited to the
            // project named in the route.
            requirementsRequestModel.ProjectId = projectId;

            var paginatedRequirements = await _requirementService.GetAsync(requirementsRequestModel);
            // AsPagingResponse turns the service's paginated result into the paging shape returned
            // to the client.
            return Ok(paginatedRequirements.AsPagingResponse());
        }

        [HttpPost("filtered")]
        [HasPermissionOnProject("Requirement.Read")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        public async Task<ActionResult<Common.DTOs.PagingModelDto<TestCaseDto>>> GetFilteredRequirements([FromRoute] Guid projectId, [FromBody] RequirementsFilterRequestModel requirementsFilterRequestModel)
        {
            // The filter arrives in the body, which is why this read is a POST; the route project
            // id replaces any project id inside that body.
            requirementsFilterRequestModel.ProjectId = projectId;
            var paginatedRequirements = await _requirementService.GetFilteredRequirementsAsync(requirementsFilterRequestModel);
            return Ok(paginatedRequirements.AsPagingResponse());
        }

        [HttpGet("objkey/{objKey}")]
        [HasPermissionOnProject("Requirement.Read")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [ProducesResponseType(404)]
        public async Task<ActionResult<RequirementDto>> GetRequirementByObjKeyAndProjectId(
            [FromRoute] string objKey,
            [FromRoute] Guid projectId)
        {
            // The key is trimmed so surrounding whitespace in the URL segment does not cause a
            // mismatch; a null key stays null through the ?. operator and is passed on as null.
            var requirement = await _requirementService
                .GetByObjKeyAndProjectIdAsync(objKey?.Trim(), projectId);

            return Ok(requirement);
        }

        [HttpPost("export")]
        [UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
        [HasPermissionOnProject("Requirement.Read")]
        public async Task<ActionResult> Export(
            [FromRoute] Guid projectId,
            [FromQuery(Name = "frontEndUrl")] string frontEndUrl,
            [FromQuery(Name = "projectKey")] string projectKey,
            [FromBody] RequirementsFilterRequestModel requirementsFilterRequestModel)
        {
            requirementsFilterRequestModel.ProjectId = projectId;
            // Besides Requirement.Read, export also requires the licensed-user policy; the
            // front-end URL and project key are forwarded to the service exactly as they came in
            // the query string.
            var file = await _requirementService.GetExportableFileAsync(
                requirementsFilterRequestModel, frontEndUrl, projectKey);
            // The service supplies the bytes, content type and file name, so the download's name
            // and format are decided there rather than here.
            return File(file.FileContents, file.ContentType, file.FileName);
        }

        [HttpGet("{id}/relateddefects")]
        [HasPermissionOnProject("Project.Read")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(typeof(IEnumerable<DefectDto>), 200)]
        public async Task<ActionResult<IEnumerable<DefectDto>>> GetDefectsByRequirementId(Guid id)
        {
            // Unlike the other reads this one checks Project.Read rather than Requirement.Read,
            // and only the requirement id goes to the defect facade, without the route project id.
            var result = await _defectFacade.GetDefectsByRequirementIdAsync(id);

            return Ok(result);
        }

        [HttpPost("clone")]
        [UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
        [HasPermissionOnProject("Requirement.Create_Edit")]
        [Consumes("application/json")]
        [ProducesResponseType(typeof(RequirementDto), StatusCodes.Status201Created)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        public async Task<ActionResult> Clone([FromBody] Common.Messaging.CloneRequest<CloneRequirementRequest> clone)
        {
            // The client's clone request is mapped into a clone command and given the current
            // operation context before the tenant is set.
            var cmd = _mapper.Map<Common.Messaging.CloneCommand<TestManagement.Abstractions.Commands.CloneRequirement>>(clone).UseCommandContext(_operationContextAccessor);
            // The tenant comes from the caller's operation context, never from the request body;
            // the null-forgiving ! assumes a tenant key is present.
            cmd.TenantId = _operationContextAccessor.OperationContext.TenantKey!.Value;
            await _requirementService.CloneAsync(cmd);
            return NoContent();
        }

        [HttpPost("{id}/generateTestCases")]
        [OAuthAuthorize(OAuthScopeNames.Forbidden)]
        [UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
        [FeatureEnabled("AIGenTCEnabled")]
        [HasPermissionOnProject("AI.TestGenerate")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status200OK)]
        public async Task<ActionResult> GenerateTestCases([FromRoute(Name = "id")] Guid requirementId)
        {
            // Besides the AI.TestGenerate permission, this action is gated by the AIGenTCEnabled
            // feature flag, the licensed-user policy and the OAuth attribute with the Forbidden
            // scope name; the controller awaits the service call and returns no body.
            await _requirementService.GenerateTestCasesAsync(requirementId);
            return NoContent();
        }
    }
}
