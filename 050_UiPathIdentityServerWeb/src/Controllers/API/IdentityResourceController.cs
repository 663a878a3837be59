/*
 * Offers create, read, update and delete endpoints for IdentityServer4 identity resources, for
 * callers meeting the host-admin-or-client-management policy. Each request passes through two
 * conversions. On the way in, AutoMapper turns a command into an IdentityServer4 IdentityResource
 * model, and ToEntity turns that model into the persistence entity the service takes. On the way
 * out, ToModel turns stored entities back into models for the response. Lookups, updates and
 * deletes all address a resource by its name in the route rather than by a numeric key.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using IdentityServer4.EntityFramework.StandIn;
using IdentityServer4.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Web.Application.Commands.IdentityResource;
using UiPath.IdentityServer.Web.Attributes;
using Swashbuckle.AspNetCore.Annotations;

namespace UiPath.IdentityServer.Web.Controllers.API
{
    [Route("api/[controller]")]
    [ApiController]
    [ValidateModel]
    [Authorize(Policy = "HostAdminOrClientManagement")]
    public class IdentityResourceController : BaseApiController
    {
        private readonly IIdentityResourceService _identityResourceService;

        public IdentityResourceController(IIdentityResourceService identityResourceRepository, IMapper mapper)
            : base(mapper)
        {
            _identityResourceService = identityResourceRepository;
        }

        [HttpGet]
        public async Task<ActionResult<IEnumerable<IdentityResource>>> GetIdentityResources()
        {
            var entities = await _identityResourceService.GetAllAsync();

            // Every stored entity is converted to the IdentityServer4 model before being returned,
            // so the persistence shape never reaches the response.
            return Ok(entities.Select(entity => entity.ToModel()));
        }

        [HttpGet("{identityResourceName}")]
        public async Task<ActionResult<IdentityResource>> GetIdentityResource([FromRoute] string identityResourceName)
        {
            var entity = await _identityResourceService.GetAsync(identityResourceName);

            // A missing resource leaves entity null, and the null-conditional then passes null to
            // OkOrNotFound instead of calling ToModel.
            return OkOrNotFound(entity?.ToModel());
        }

        [HttpPost]
        public async Task<ActionResult<int>> CreateIdentityResource([FromBody] CreateIdentityResourceCommand createIdentityResourceCommand)
        {
            var identityResource = Mapper.Map<IdentityResource>(createIdentityResourceCommand);

            var entity = await _identityResourceService.CreateAsync(identityResource.ToEntity());

            // The Location header uses the stored entity's name, which is the route value
            // GetIdentityResource expects.
            return CreatedAtAction(nameof(GetIdentityResource), new { identityResourceName = entity.Name }, entity.ToModel());
        }

        [HttpPut("{identityResourceName}")]
        public async Task<ActionResult> UpdateIdentityResource(string identityResourceName, [FromBody] UpdateIdentityResourceCommand updateIdentityResourceCommand)
        {
            var identityResource = Mapper.Map<IdentityResource>(updateIdentityResourceCommand);

            // The route name picks which resource to update, while the body supplies the new
            // values. A null result from the service is passed on as null.
            var entity = await _identityResourceService.UpdateAsync(identityResourceName, identityResource.ToEntity());

            return OkOrNotFound(entity?.ToModel());
        }

        [HttpDelete("{identityResourceName}")]
        [SwaggerResponse(StatusCodes.Status204NoContent, "No Content")]
        public async Task<ActionResult> DeleteIdentityResource([FromRoute] string identityResourceName)
        {
            var result = await _identityResourceService.DeleteAsync(identityResourceName);

            return NoContentOrNotFound(result);
        }
    }
}
