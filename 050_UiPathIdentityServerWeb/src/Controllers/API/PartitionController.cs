/*
 * Provides read, create and delete endpoints for partitions, addressed by their global GUID. Both
 * class-level Authorize attributes apply together. A caller therefore needs a Bearer-authenticated
 * identity that also meets the partition-management policy.
 */
using System;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.Web.Application.Commands;
using UiPath.IdentityServer.Web.Application.Dto;
using UiPath.IdentityServer.Web.Attributes;
using Swashbuckle.AspNetCore.Annotations;

namespace UiPath.IdentityServer.Web.Controllers.API
{
    [Route("api/[controller]")]
    [ApiController]
    [ValidateModel]
    [Authorize(AuthenticationSchemes = "Bearer")]
    [Authorize(Policy = "PartitionManagement")]
    public class PartitionController : BaseApiController
    {
        private readonly IPartitionService _partitionService;

        public PartitionController(IMapper mapper,
            IPartitionService partitionService)
            : base(mapper)
        {
            _partitionService = partitionService;
        }

        [HttpGet("{partitionGlobalId}")]
        public async Task<ActionResult<PartitionDto>> Get([FromRoute] Guid partitionGlobalId)
        {
            var entity = await _partitionService.GetAsync(partitionGlobalId);

            return OkOrNotFound(Mapper.Map<PartitionDto>(entity));
        }

        [HttpPost]
        public async Task<ActionResult<Partition>> Create([FromBody] CreatePartitionCommand command)
        {
            // The command is mapped straight to the entity. The partition the service returns is
            // then mapped to a DTO for the response.
            var partition = Mapper.Map<Partition>(command);

            var entity = await _partitionService.CreateAsync(partition);

            // Creation answers 200 with the DTO in the body rather than 201 with a Location
            // header.
            return Ok(Mapper.Map<PartitionDto>(entity));
        }

        [HttpDelete("{partitionGlobalId}")]
        [SwaggerResponse(StatusCodes.Status204NoContent, "No Content")]
        public async Task<ActionResult> Delete([FromRoute] Guid partitionGlobalId)
        {
            // Deletion is by global id. The service's result goes to NoContentOrNotFound to pick
            // the response.
            var result = await _partitionService.DeleteAsync(partitionGlobalId);

            return NoContentOrNotFound(result);
        }
    }
}
