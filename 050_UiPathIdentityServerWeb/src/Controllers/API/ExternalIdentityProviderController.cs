/*
 * Exposes REST endpoints that list, read, create, update, delete and mark as exclusive the
 * external identity providers stored per partition, for callers meeting the host-admin policy.
 * Each action first works out which partition the request concerns. That partition comes from the
 * incoming filter or command, or from the provider already stored. When the filter or command
 * sends an empty GUID, the caller's master partition is used instead. Any lookup of an existing
 * provider happens first, because its partition is needed. The remaining work runs inside a
 * delegate passed to the base class's AuthorizePartitionAsync together with that partition's
 * global id. AutoMapper converts commands to entities on the way in and entities to DTOs on the
 * way out.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Web.Application.Commands.ExternalIdentityProvider;
using UiPath.IdentityServer.Web.Application.Dto;
using UiPath.IdentityServer.Web.Application.QueryFilters;
using UiPath.IdentityServer.Web.Attributes;
using Swashbuckle.AspNetCore.Annotations;
using UiPath.IdentityServer.Web.Application.Errors;
using UiPath.IdentityServer.Web.Extensions.Utils;

namespace UiPath.IdentityServer.Web.Controllers.API
{
    [Route("api/[controller]")]
    [ApiController]
    [ValidateModel]
    [Authorize(Policy = "IsHostAdminAuthenticated")]
    public class ExternalIdentityProviderController : PartitionAuthorizationBaseApiController
    {
        private readonly IExternalIdentityProviderService _externalIdentityProviderService;
        /// <summary>
        /// Kept alongside the base class's copy so that create and update can turn a partition
        /// global id into the numeric PartitionId the entity stores.
        /// </summary>
        private readonly IPartitionService _partitionService;

        public ExternalIdentityProviderController(
            IExternalIdentityProviderService externalIdentityProviderService,
            IMapper mapper,
            IAuthorizationService authorizationService,
            IPartitionService partitionService)
            : base(authorizationService, partitionService, mapper)
        {
            _externalIdentityProviderService = externalIdentityProviderService;
            _partitionService = partitionService;
        }

        [HttpGet]
        public async Task<ActionResult<IEnumerable<ExternalIdentityProviderDto>>> GetExternalIdentityProviders([FromQuery] ExternalIdentityProviderFilter filter)
        {
            // An empty GUID means no partition was given, so the caller's master partition is
            // used. If that claim yields null, the filter stays Guid.Empty.
            if (filter.PartitionGlobalId == Guid.Empty)
            {
                filter.PartitionGlobalId = User.GetMasterPartitionId() ?? Guid.Empty;
            }

            // The query and the mapping run only as the delegate handed to
            // AuthorizePartitionAsync, with the resolved partition id as the partition to check.
            return await AuthorizePartitionAsync(async () =>
            {
                var providers = await _externalIdentityProviderService.GetAllAsync(filter.PartitionGlobalId);

                return Ok(Mapper.Map<IEnumerable<ExternalIdentityProviderDto>>(providers));
            }, filter.PartitionGlobalId);
        }

        [HttpGet("{externalIdentityProviderId}")]
        public async Task<ActionResult<ExternalIdentityProviderDto>> GetExternalIdentityProvider([FromRoute] int externalIdentityProviderId)
        {
            // The provider is loaded before authorization because its own partition decides
            // access. An unknown id returns 404 with an EntityNotFound body and no partition
            // check.
            var idp = await _externalIdentityProviderService.GetAsync(externalIdentityProviderId);

            if (idp == null)
            {
                return NotFound(ApiError.EntityNotFound());
            }

            return await AuthorizePartitionAsync(() =>
            {
                return OkOrNotFound(Mapper.Map<ExternalIdentityProviderDto>(idp));
            }, idp.Partition?.GlobalId);
        }

        [HttpPost]
        public async Task<ActionResult<ExternalIdentityProviderDto>> CreateExternalIdentityProvider([FromBody] CreateExternalIdentityProviderCommand createCommand)
        {
            if (createCommand.PartitionGlobalId == Guid.Empty)
            {
                createCommand.PartitionGlobalId = User.GetMasterPartitionId() ?? Guid.Empty;
            }

            return await AuthorizePartitionAsync(async () =>
            {
                var provider = Mapper.Map<Infrastructure.Data.Entities.ExternalIdentityProvider>(createCommand);

                // The command names the partition by global id, but the entity needs the numeric
                // key. An unknown global id therefore ends in a bare 400 before anything is
                // created.
                var partition = await _partitionService.GetAsync(createCommand.PartitionGlobalId);
                if (partition != null)
                {
                    provider.PartitionId = partition.Id;
                }
                else
                {
                    return BadRequest();
                }

                var entity = await _externalIdentityProviderService.CreateAsync(provider);

                var newDto = Mapper.Map<ExternalIdentityProviderDto>(entity);

                // The 201 response points at GetExternalIdentityProvider with the new entity's id,
                // so the Location header leads to api/ExternalIdentityProvider/{id}.
                return CreatedAtAction(nameof(GetExternalIdentityProvider), new { externalIdentityProviderId = entity.Id }, newDto);
            }, createCommand.PartitionGlobalId);
        }

        [HttpPut("{externalIdentityProviderId}")]
        public async Task<ActionResult> UpdateExternalIdentityProvider(int externalIdentityProviderId, [FromBody] UpdateExternalIdentityProviderCommand updateCommand)
        {
            var existing = await _externalIdentityProviderService.GetAsync(externalIdentityProviderId);

            if (existing == null)
            {
                return NotFound(ApiError.EntityNotFound());
            }

            // Two calls are nested: the outer one uses the partition the stored provider belongs
            // to, the inner one the partition named in the body. The update is therefore reached
            // only through both, one for the source and one for the target partition.
            return await AuthorizePartitionAsync(async () => await AuthorizePartitionAsync(async () =>
            {
                // The route id overwrites any Id in the body before mapping, so the provider
                // updated is the one named in the URL.
                updateCommand.Id = externalIdentityProviderId;

                var idp = Mapper.Map<Infrastructure.Data.Entities.ExternalIdentityProvider>(updateCommand);

                // As in create, the target partition must exist; otherwise a 400 is returned and
                // UpdateAsync is never called.
                var partition = await _partitionService.GetAsync(updateCommand.PartitionGlobalId);
                if (partition == null)
                {
                    return BadRequest();
                }

                idp.PartitionId = partition.Id;

                var entity = await _externalIdentityProviderService.UpdateAsync(idp);

                // The updated entity itself is returned, not a mapped DTO.
                return OkOrNotFound(entity);
            }, updateCommand.PartitionGlobalId), existing.Partition?.GlobalId);
        }

        [HttpDelete("{externalIdentityProviderId}")]
        [SwaggerResponse(204, "No Content")]
        public async Task<ActionResult> Delete([FromRoute] int externalIdentityProviderId)
        {
            var idp = await _externalIdentityProviderService.GetAsync(externalIdentityProviderId);

            if (idp != null)
            {
                // Authorization uses the stored provider's partition; an unknown id skips this and
                // falls through to the 404 below.
                return await AuthorizePartitionAsync(async () =>
                {
                    var result = await _externalIdentityProviderService.DeleteAsync(idp);

                    return NoContentOrNotFound(result);
                }, idp.Partition.GlobalId);
            }

            return NotFound(ApiError.EntityNotFound());
        }


        [HttpPut("{externalIdentityProviderId}/IsExclusive")]
        public async Task<ActionResult> SetIsExclusive([FromRoute] int externalIdentityProviderId)
        {
            var idp = await _externalIdentityProviderService.GetAsync(externalIdentityProviderId);

            if (idp != null)
            {
                return await AuthorizePartitionAsync(async () =>
                {
                    // The loaded entity is passed as is. The endpoint takes no body and answers
                    // 200 with no content once the service call completes.
                    await _externalIdentityProviderService.SetIsExclusiveAsync(idp);

                    return Ok();
                }, idp.Partition.GlobalId);
            }

            return NotFound(ApiError.EntityNotFound());
        }
    }
}
