/*
 * Answers read-only queries against a partition's directory: searching entities by name prefix,
 * resolving one entity by id or by name, and listing a user's group memberships. Each action wraps
 * its IDirectoryService call in the policy-taking AuthorizePartitionAsync overload with the
 * DirectoryAccess policy, so the service is reached only when the caller satisfies that policy for
 * the partition Guid in the route. Because the route template includes the action name, the three
 * POST actions can share the same {partitionGlobalId} pattern without clashing.
 */
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.IdentityServer.Application.Directory;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Directory.Abstractions.DataContracts;
using UiPath.IdentityServer.Web.Application.Commands.Directory;
using UiPath.IdentityServer.Web.Attributes;

namespace UiPath.IdentityServer.Web.Controllers.API
{
    [Route("api/[controller]/[action]")]
    [ApiController]
    [ValidateModel]
    [Authorize(AuthenticationSchemes = "Bearer")]
    public class DirectoryController : PartitionAuthorizationBaseApiController
    {
        private readonly IDirectoryService _directoryService;

        public DirectoryController(IAuthorizationService authorizationService, IPartitionService partitionService, IMapper mapper, IDirectoryService directoryService) 
            : base(authorizationService, partitionService, mapper)
        {
            _directoryService = directoryService;
        }

        [HttpGet("{partitionGlobalId}")]
        public async Task<ActionResult<IEnumerable<DirectoryEntityInfo>>> Search([FromRoute] Guid partitionGlobalId, [FromQuery]string startsWith, [FromQuery]DirectoryEntityType? entityType = null)
        {
            var result = await AuthorizePartitionAsync(async () =>
            {
                var entities = await _directoryService.SearchAsync(partitionGlobalId, startsWith, entityType);
                // Whatever the service returns, including null, goes to OkOrNotFound.
                return OkOrNotFound(entities);
            }, partitionGlobalId, "DirectoryAccess");
            return result;
        }

        [HttpPost("{partitionGlobalId}")]
        [SwaggerResponse(StatusCodes.Status200OK, "Success", typeof(DirectoryEntity))]
        public async Task<ActionResult<DirectoryEntity>> Resolve([FromRoute] Guid partitionGlobalId, [FromBody] ResolveCommand command)
        {
            var result = await AuthorizePartitionAsync(async () =>
            {
                // The body supplies the entity id and type, while the partition comes only from
                // the route, which is the one authorized.
                var entity = await _directoryService.ResolveAsync(partitionGlobalId, command.EntityId, command.EntityType);
                return OkOrNotFound(entity);
            }, partitionGlobalId, "DirectoryAccess");
            return result;
        }

        [HttpPost("{partitionGlobalId}")]
        [SwaggerResponse(StatusCodes.Status200OK, "Success", typeof(DirectoryEntity))]
        public async Task<ActionResult<DirectoryEntity>> ResolveByName([FromRoute] Guid partitionGlobalId, [FromBody] ResolveByNameCommand command)
        {
            var result = await AuthorizePartitionAsync(async () =>
            {
                // Same flow as Resolve, but the entity is looked up by name instead of by id.
                var entity = await _directoryService.ResolveByNameAsync(partitionGlobalId, command.EntityName, command.EntityType);
                return OkOrNotFound(entity);
            }, partitionGlobalId, "DirectoryAccess");
            return result;
        }

        [HttpPost("{partitionGlobalId}")]
        public async Task<ActionResult<IEnumerable<DirectoryGroup>>> GroupMembership([FromRoute] Guid partitionGlobalId, [FromBody] MembershipCommand command)
        {
            var result = await AuthorizePartitionAsync(async () =>
            {
                // UserId and GroupIds come from the body; the service is handed the route
                // partition, the same one the DirectoryAccess check ran against.
                var entity = await _directoryService.GetGroupMembershipAsync(partitionGlobalId, command.UserId, command.GroupIds);
                return OkOrNotFound(entity);
            }, partitionGlobalId, "DirectoryAccess");
            return result;
        }
    }
}
