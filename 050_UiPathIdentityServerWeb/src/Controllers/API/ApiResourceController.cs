/*
 * Offers create, read, update and delete for IdentityServer API resources, keyed by name in the
 * route, to callers meeting the host-admin-or-client-management policy. Incoming command objects
 * are mapped with AutoMapper to IdentityServer4 ApiResource models, then converted to entities for
 * the resource service. Results are converted back to models before they are returned. A missing
 * resource becomes 404 through the base class helpers.
 */
using AutoMapper;
using IdentityServer4.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Web.Application.Commands.ApiResource;
using UiPath.IdentityServer.Web.Attributes;
using IdentityServer4.EntityFramework.StandIn;

namespace UiPath.IdentityServer.Web.Controllers.API
{
    [Route("api/[controller]")]
    [ApiController]
    [ValidateModel]
    [Authorize(Policy = "HostAdminOrClientManagement")]
    public class ApiResourceController : BaseApiController
    {
        private readonly IApiResourceService _apiResourceService;

        public ApiResourceController(IApiResourceService apiResourceRepository, IMapper mapper) : base(mapper)
        {
            _apiResourceService = apiResourceRepository;
        }

        [HttpGet]
        public async Task<ActionResult<IEnumerable<ApiResource>>> GetApiResources()
        {
            var apiResourceEntities = await _apiResourceService.GetAllAsync();

            // Each stored entity is converted to its model form. When none exist the result is an
            // empty list with 200, not 404.
            return Ok(apiResourceEntities.Select(entity => entity.ToModel()));
        }

        [HttpGet("{apiResourceName}")]
        public async Task<ActionResult<ApiResource>> GetApiResource([FromRoute] string apiResourceName)
        {
            var apiResource = await _apiResourceService.GetAsync(apiResourceName);

            // A null from the service, meaning no resource has that name, becomes 404 with the
            // entity-not-found error.
            return OkOrNotFound(apiResource?.ToModel());
        }

        [HttpPost]
        public async Task<ActionResult<int>> CreateApiResource([FromBody] CreateApiResourceCommand createApiResourceCommand)
        {
            var apiResource = Mapper.Map<ApiResource>(createApiResourceCommand);

            var createdApiResource = await _apiResourceService.CreateAsync(apiResource.ToEntity());

            // Answers 201 with a location built from GetApiResource and the created resource's
            // name, and with the created resource as the body.
            return CreatedAtAction(actionName: nameof(GetApiResource), routeValues: new { apiResourceName = createdApiResource.Name }, value: createdApiResource.ToModel());
        }

        [HttpPut("{apiResourceName}")]
        public async Task<ActionResult> UpdateApiResource(string apiResourceName, [FromBody] UpdateApiResourceCommand updateApiResourceCommand)
        {
            var apiResourceToUpdate = Mapper.Map<ApiResource>(updateApiResourceCommand);
            // The route name picks the resource to change. A null from the service gives 404;
            // otherwise the updated resource is returned.
            var apiResource = await _apiResourceService.UpdateAsync(apiResourceName, apiResourceToUpdate.ToEntity());

            return OkOrNotFound(apiResource?.ToModel());
        }

        [HttpDelete("{apiResourceName}")]
        [SwaggerResponse(StatusCodes.Status204NoContent, "No Content")]
        public async Task<ActionResult> DeleteApiResource([FromRoute] string apiResourceName)
        {
            var operationSucceeded = await _apiResourceService.DeleteAsync(apiResourceName);

            // False from the service becomes 404 and true becomes 204.
            return NoContentOrNotFound(operationSucceeded);
        }
    }
}
