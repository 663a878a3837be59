/*
 * Exposes tag list, lookup, create, update and delete as HTTP actions, each passing its bound body
 * or query value straight to the injected tag management service. The controller adds routing,
 * permission checks and response documentation, and keeps no state beyond that service.
 */
using System;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;
using System.Threading.Tasks;
using UiPath.Orchestrator.ResourceCatalog.Dto;
using UiPath.Orchestrator.ResourceCatalog.Services.Interfaces;
using UiPath.Orchestrator.Web.Common.Attributes;
using UiPath.Orchestrator.Web.Common.Authorization;
using UiPath.Orchestrator.Web.Common.Controllers;
using UiPath.ResourceCatalogService.Client.Models;

namespace UiPath.Orchestrator.ResourceCatalog.Controllers
{
    /// <summary>
    /// The [controller] and [action] tokens give paths such as api/TagManagement/GetList, so
    /// renaming the class or a method changes its URL.
    /// </summary>
    [ApiController]
    [InternalApi]
    [OAuthAuthorize("OR.Forbidden")]
    [Route("api/[controller]/[action]")]
    public class TagManagementController : UiApiController
    {
        private readonly ITagsManagementService _tagManagementService;

        public TagManagementController(ITagsManagementService tagManagementService)
        {
            _tagManagementService = tagManagementService;
        }

        [HttpPost]
        [Authorize]
        [Permissions("Tags.View")]
        [SwaggerResponse(200, type: typeof(LabelModelPaginationResult))]
        public async Task<LabelModelPaginationResult> GetList([FromBody] TagSearchFiltersDto tagSearchFiltersDto)
        {
            // Listing uses POST so the filters travel in the body. With no configured service, or
            // no tenant or user in the session, the result is an empty page rather than an error.
            return await _tagManagementService.GetListAsync(tagSearchFiltersDto);
        }

        [HttpGet]
        [Authorize]
        [Permissions("Tags.View")]
        [SwaggerResponse(StatusCodes.Status200OK, type: typeof(LabelModel))]
        [SwaggerResponse(StatusCodes.Status404NotFound)]
        public async Task<LabelModel> GetByIdentifier([FromQuery] Guid identifier)
        {
            // The service returns null when unconfigured or without a session tenant and user. A
            // remote 404 arrives here as a NotFoundException thrown by the service.
            return await _tagManagementService.GetByKeyAsync(identifier);
        }

        [HttpPost]
        [Authorize]
        [Permissions("Tags.Create")]
        [SwaggerResponse(201, type: typeof(LabelModel))]
        [SwaggerResponse(409)]
        public async Task<LabelModel> Post([FromBody] LabelModel model)
        {
            return await _tagManagementService.CreateAsync(model);
        }

        [HttpPut]
        [Authorize]
        [Permissions("Tags.Edit")]
        [SwaggerResponse(StatusCodes.Status200OK)]
        [SwaggerResponse(StatusCodes.Status404NotFound)]
        [SwaggerResponse(StatusCodes.Status409Conflict)]
        public async Task<IActionResult> Put([FromBody] LabelModel model)
        {
            await _tagManagementService.UpdateAsync(model);
            // Returns 200 with no body even when the service returned early without sending
            // anything.
            return Ok();
        }

        [HttpDelete]
        [Authorize]
        [Permissions("Tags.Delete")]
        [SwaggerResponse(StatusCodes.Status200OK)]
        public async Task<IActionResult> Delete([FromBody] LabelDeleteModel model)
        {
            await _tagManagementService.DeleteAsync(model);
            return Ok();
        }
    }
}
