/*
 * Exposes bearer-authenticated REST actions to list, read, create, update and delete groups inside
 * a partition. Every action runs its work inside AuthorizePartitionAsync from the base controller,
 * passing the partition UUID and a flag. The work resolves that UUID to a stored partition, then
 * passes the partition's internal Id to the group service. Request commands and returned entities
 * are converted with AutoMapper. Single-group results also go through DirectoryEntityMap, using
 * two directory settings read once in the constructor.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using IdentityServer4.Extensions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.IdentityServer.Web.Application.Dto;
using UiPath.IdentityServer.Web.Application.Commands.Group;
using UiPath.IdentityServer.Web.Attributes;
using UiPath.IdentityServer.Web.Controllers.API;
using UiPath.IdentityServer.Application.Services.Interfaces;
using AutoMapper;
using static UiPath.IdentityServer.Application.Directory.Local.LocalDirectoryMappings;
using UiPath.IdentityServer.Application.Settings;
using Microsoft.Extensions.Options;
using Swashbuckle.AspNetCore.Annotations;
using Group = UiPath.IdentityServer.Infrastructure.Data.Entities.Group;

namespace Web.Controllers.API
{
    [Route("api/[controller]")]
    [ApiController]
    [ValidateModel]
    [Authorize(AuthenticationSchemes = "Bearer")]
    public class GroupController : PartitionAuthorizationBaseApiController
    {
        private readonly IGroupService _groupService;
        private readonly IPartitionService _partitionService;
        private readonly bool _useEmailAsIdentityName;
        private readonly string _localSourceName;

        public GroupController(IAuthorizationService authorizationService, IGroupService groupService, 
                                IMapper mapper, IPartitionService partitionService, IOptions<AppSettings> settings) 
            : base(authorizationService, partitionService, mapper)
        {
            _groupService = groupService;
            _partitionService = partitionService;
            // Both settings are captured per controller instance and only passed on to
            // DirectoryEntityMap when a single group is mapped.
            _useEmailAsIdentityName = settings.Value.Directory.UseEmailAsIdentityName;
            _localSourceName = settings.Value.Directory.LocalDirectoryName;
        }

        /// <summary>
        /// Returns all groups
        /// </summary>
        /// <param name="partitionGlobalId"> Partition UUID </param>
        [HttpGet("{partitionGlobalId}")]
        public async Task<ActionResult<IEnumerable<GroupDto>>> GetGroupsAsync([FromRoute] Guid partitionGlobalId)
        {
            // The final argument is false here. Only the create and update actions set it, and
            // only when the request adds or removes user members.
            return await AuthorizePartitionAsync(async () =>
            {
                var partition = await _partitionService.GetAsync(partitionGlobalId);
                // An unknown partition UUID yields 400 rather than 404. A caller cannot tell it
                // apart from a malformed request by status code alone.
                if (partition is null)
                {
                    return BadRequest();
                }
                var entities = await _groupService.GetGroupsAsync(partition.Id, null);
                // The list is mapped without DirectoryEntityMap, unlike the single-group actions
                // below.
                return Ok(Mapper.Map<IEnumerable<GroupDto>>(entities));
            }, partitionGlobalId, false);
        }

        /// <summary>
        /// Returns the specified group
        /// </summary>
        /// <param name="partitionGlobalId"> Partition UUID </param>
        /// <param name="groupId"> Group UUID </param>
        [HttpGet("{partitionGlobalId}/{groupId}")]
        public async Task<ActionResult<GroupDto>> GetGroupAsync([FromRoute] Guid partitionGlobalId, [FromRoute] Guid groupId)
        {
            return await AuthorizePartitionAsync(async () =>
            {
                var partition = await _partitionService.GetAsync(partitionGlobalId);
                if (partition is null)
                {
                    return BadRequest();
                }

                var entity = await _groupService.GetAsync(partition.Id, groupId);
                // The group is looked up by the partition's internal Id plus the group UUID. A
                // group UUID from another partition is searched for only within this one.
                return OkOrNotFound(Mapper.Map<GroupDto>(entity, opts 
                    => DirectoryEntityMap(opts, _useEmailAsIdentityName, _localSourceName)));
            }, partitionGlobalId, false);
        }

        /// <summary>
        /// Creates a new group
        /// </summary>
        /// <param name="command"> The group request model </param>
        [HttpPost]
        public async Task<ActionResult<GroupDto>> CreateGroupAsync([FromBody] CreateGroupCommand command)
        {
            // The partition UUID comes from the request body, not the route. Example:
            // DirectoryUserMemberIDs null or [] gives a flag of false; one member ID gives true.
            return await AuthorizePartitionAsync(async () =>
            {
                var partition = await _partitionService.GetAsync(command.PartitionGlobalId);
                if (partition is null)
                {
                    return BadRequest();
                }

                var entity = Mapper.Map<Group>(command);
                // Overwrites any partition id the mapping produced, so the group lands in the
                // partition that was resolved from the body's partition UUID.
                entity.PartitionId = partition.Id;

                var structure = await _groupService.CreateAsync(entity, command.DirectoryUserMemberIDs);
                // MVC drops the Async suffix from action names, so the read action is "GetGroup".
                return CreatedAtAction("GetGroup", new { partitionGlobalId = command.PartitionGlobalId, groupId = structure.Id }, Mapper.Map<GroupDto>(structure, opts 
                    => DirectoryEntityMap(opts, _useEmailAsIdentityName, _localSourceName)));
            }, command.PartitionGlobalId, !command.DirectoryUserMemberIDs.IsNullOrEmpty());
        }

        /// <summary>
        /// Modifies the specified group
        /// </summary>
        /// <param name="groupId"> Group UUID </param>
        /// <param name="command"> The group request model </param>
        [HttpPost("{groupId}")]
        public async Task<ActionResult<GroupDto>> UpdateGroupAsync([FromRoute] Guid groupId, [FromBody] UpdateGroupCommand command)
        {
            // The route carries only the group UUID, while the partition UUID is read from the
            // body. The flag is true when either the add list or the remove list has at least one
            // ID.
            return await AuthorizePartitionAsync(async () =>
            {
                var partition = await PartitionService.GetAsync(command.PartitionGlobalId);
                if (partition is null)
                {
                    return BadRequest();
                }

                var entity = Mapper.Map<Group>(command);
                // The route id overrides whatever id the mapping set, so the body cannot redirect
                // the update to another group.
                entity.Id = groupId;
                entity.PartitionId = partition.Id;

                // Member additions and removals are passed separately to the service alongside the
                // updated group fields.
                var structure = await _groupService.UpdateAsync(entity, command.DirectoryUserIDsToAdd, command.DirectoryUserIDsToRemove);
                return OkOrNotFound(Mapper.Map<GroupDto>(structure, opts 
                    => DirectoryEntityMap(opts, _useEmailAsIdentityName, _localSourceName)));
            }, command.PartitionGlobalId, !command.DirectoryUserIDsToAdd.IsNullOrEmpty() || !command.DirectoryUserIDsToRemove.IsNullOrEmpty());
        }

        /// <summary>
        /// Deletes the specified group
        /// </summary>
        /// <param name="partitionGlobalId"> Partition UUID </param>
        /// <param name="groupId"> Group UUID </param>
        [HttpDelete("{partitionGlobalId}/{groupId}")]
        [SwaggerResponse(204, "No Content")]
        public async Task<ActionResult> DeleteAsync([FromRoute] Guid partitionGlobalId, [FromRoute] Guid groupId)
        {
            return await AuthorizePartitionAsync(async () =>
            {
                var partition = await PartitionService.GetAsync(partitionGlobalId);
                if (partition is null)
                {
                    return BadRequest();
                }
                // There is no existence check before this call: 204 is returned whenever
                // DeleteAsync completes without throwing.
                await _groupService.DeleteAsync(partition.Id, groupId);
                return NoContent();
            }, partitionGlobalId, false);
        }

        /// <summary>
        /// Deletes all specified groups
        /// </summary>
        /// <param name="partitionGlobalId"> Partition UUID </param>
        /// <param name="command"> The bulk delete request model </param>
        [HttpDelete("{partitionGlobalId}")]
        [SwaggerResponse(204, "No Content")]
        public async Task<ActionResult> BulkDelete([FromRoute] Guid partitionGlobalId, [FromBody] BulkGroupDeleteCommand command)
        {
            return await AuthorizePartitionAsync(async () =>
            {
                var partition = await PartitionService.GetAsync(partitionGlobalId);
                if (partition is null)
                {
                    return BadRequest();
                }
                // Group IDs come from the body, while the partition comes from the route. The flag
                // stays false even though several groups may be removed at once.
                await _groupService.BulkDeleteAsync(partition.Id, command.GroupIDs);
                return NoContent();
            }, partitionGlobalId, false);
        }
    }
}
