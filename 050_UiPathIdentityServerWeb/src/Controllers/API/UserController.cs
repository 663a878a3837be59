/*
 * Exposes a bearer-authenticated REST API for reading, creating, updating and soft-deleting users
 * and for changing their passwords. Every action first loads what it needs, either the user or the
 * partition named by a global id, and answers 404 or 400 early when that is missing or invalid.
 * Only then does it hand its real work to AuthorizePartitionAsync as a delegate, together with the
 * partition to check. Create and bulk actions validate the partition through ValidatePartition
 * against the configured UserMasterPartitionType, while per-user actions check against the stored
 * user's MasterPartitionId. Service results become HTTP responses through GenerateIdentityResult
 * or GenerateCreateUsersResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using IdentityServer4.Extensions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Swashbuckle.AspNetCore.Annotations;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.Web.Application.CommandResults.User;
using UiPath.IdentityServer.Web.Application.Commands.User;
using UiPath.IdentityServer.Web.Application.Dto;
using UiPath.IdentityServer.Web.Application.Errors;
using UiPath.IdentityServer.Web.Attributes;
using UiPath.IdentityServer.Resources.Server;

namespace UiPath.IdentityServer.Web.Controllers.API
{
    [Route("api/[controller]")]
    [ApiController]
    [ValidateModel]
    [Authorize(AuthenticationSchemes = "Bearer")]
    public class UserController : PartitionAuthorizationBaseApiController
    {
        /// <summary>
        /// Upper bound on users per BulkCreate request; a request with 1001 users is rejected
        /// before any mapping or database work.
        /// </summary>
        private const int BulkCreateMaxUserCount = 1000;

        private readonly IUserService _userService;
        /// <summary>
        /// Options value taken once in the constructor; ValidatePartition reads
        /// UserMasterPartitionType from it on every create or bulk call.
        /// </summary>
        private readonly AppSettings _appSettings;

        public UserController(IAuthorizationService authorizationService,
            IUserService userService,
            IMapper mapper,
            IPartitionService partitionService,
            IOptions<AppSettings> appSettings)
            : base(authorizationService, partitionService, mapper)
        {
            _userService = userService;
            _appSettings = appSettings.Value;
        }

        [HttpGet("{userId}")]
        public async Task<ActionResult<UserDto>> GetUser([FromRoute] Guid userId)
        {
            // Loads the user together with membership so the mapped UserDto can carry it; a
            // missing user returns 404 before any partition check, since there is no partition to
            // check against.
            var user = await _userService.GetUserWithMembershipAsync(userId);
            if (user is null)
            {
                return NotFound(ApiError.EntityNotFound());
            }

            // The DTO is mapped inside the delegate, so none is produced unless
            // AuthorizePartitionAsync invokes it for the user's MasterPartitionId.
            var result = await AuthorizePartitionAsync(
                () => Task.FromResult(OkOrNotFound(Mapper.Map<UserDto>(user))),
                user.MasterPartitionId);

            return result;
        }

        [SwaggerResponse(200, "Success", typeof(IdentityResult))]
        [SwaggerResponse(400, "Bad Request", typeof(IdentityResult))]
        [HttpPost]
        public async Task<ActionResult<IdentityResult>> CreateUser([FromBody] CreateUserCommand command)
        {
            // The partition is resolved from the global id in the body and validated before
            // authorization; a missing or wrong-typed partition gives 400 with an InvalidPartition
            // IdentityResult.
            var partition = await PartitionService.GetAsync(command.PartitionGlobalId);
            var partitionError = ValidatePartition(partition);
            if (partitionError is not null)
            {
                return BadRequest(partitionError);
            }

            // Authorization is checked against command.PartitionGlobalId, and the trailing flag is
            // true whenever GroupIDs holds at least one id, marking the request as also setting
            // group membership.
            var result = await AuthorizePartitionAsync(async () =>
            {
                var user = Mapper.Map<ApplicationUser>(command);
                var logins = Mapper.Map<UserLoginInfo[]>(command.UserLogins);

                // The partition's internal Id, not the global id from the request, is stored on
                // the new user as its master partition.
                user.MasterPartitionId = partition.Id;

                var (userIdentityResult, _) = await _userService.CreateUserAsync(user, command.Password,
                    command.ValidatePassword, command.GroupIDs, logins);
                return GenerateIdentityResult(userIdentityResult);
            }, command.PartitionGlobalId, !command.GroupIDs.IsNullOrEmpty());

            return result;
        }

        [SwaggerResponse(200, "Success", typeof(IdentityResult))]
        [SwaggerResponse(400, "Bad Request", typeof(IdentityResult))]
        [HttpPost("BulkCreate")]
        public async Task<ActionResult<CreateUsersCommandResult>> CreateUsers([FromBody] CreateUsersCommand command)
        {
            var partition = await PartitionService.GetAsync(command.PartitionGlobalId);
            var partitionError = ValidatePartition(partition);
            if (partitionError is not null)
            {
                // Every early failure goes through GenerateCreateUsersResult, so the 400 body has
                // the same CreateUsersCommandResult shape, with an empty Users list, as a failure
                // from the service.
                return GenerateCreateUsersResult(partitionError);
            }

            // Checks run in the order partition, emptiness, size; a null or empty Users list fails
            // with UsersCollectionEmpty.
            if (command.Users.IsNullOrEmpty())
            {
                return GenerateCreateUsersResult(IdentityResult.Failed(
                    new IdentityError {Code = "UsersCollectionEmpty", Description = Resource.UsersCollectionEmpty}));
            }

            var count = command.Users.Count();
            if (count > BulkCreateMaxUserCount)
            {
                // The message is formatted with the actual count and the limit, for example 1500
                // and 1000.
                return GenerateCreateUsersResult(IdentityResult.Failed(
                    new IdentityError
                    {
                        Code = "UserCollectionTooLarge",
                        Description = string.Format(Resource.UserCollectionTooLarge, count, BulkCreateMaxUserCount)
                    }));
            }

            var result = await AuthorizePartitionAsync(async () =>
            {
                var users = Mapper.Map<IEnumerable<ApplicationUser>>(command.Users);
                // All users go to the service in one call with the partition's internal Id, and
                // the created entities it returns are mapped into the response.
                var (identityResult, dbUsers) =
                    await _userService.CreateUsersAsync(users, partition.Id, command.GroupIDs);
                return GenerateCreateUsersResult(identityResult, dbUsers);
            }, command.PartitionGlobalId, !command.GroupIDs.IsNullOrEmpty());

            return result;
        }

        [SwaggerResponse(200, "Success", typeof(IdentityResult))]
        [SwaggerResponse(400, "Bad Request", typeof(IdentityResult))]
        [HttpPut("{userId}")]
        public async Task<ActionResult<IdentityResult>> Update(Guid userId, [FromBody] UpdateUserCommand command)
        {
            var dbUser = await _userService.GetUserAsync(userId);
            if (dbUser is null)
            {
                return NotFound(ApiError.EntityNotFound());
            }

            // Group changes are flagged when either the add list or the remove list is non-empty;
            // authorization uses the partition the stored user already belongs to.
            var result = await AuthorizePartitionAsync(async () =>
            {
                // AutoMapper copies the command onto the entity loaded above, so fields the
                // command does not map keep their stored values and user is the same object as
                // dbUser.
                var user = Mapper.Map(command, dbUser);
                var identityResult =
                    await _userService.UpdateUserAsync(user, command.Password, command.GroupIDsToAdd,
                        command.GroupIDsToRemove);
                return GenerateIdentityResult(identityResult);
            }, dbUser.MasterPartitionId, !command.GroupIDsToAdd.IsNullOrEmpty() ||
                                         !command.GroupIDsToRemove.IsNullOrEmpty());

            return result;
        }

        [HttpDelete("{userId}")]
        [SwaggerResponse(204, "No Content")]
        public async Task<ActionResult> Delete([FromRoute] Guid userId)
        {
            var user = await _userService.GetUserAsync(userId);
            if (user is null)
            {
                return NotFound(ApiError.EntityNotFound());
            }

            var result = await AuthorizePartitionAsync(async () =>
            {
                // The user is soft-deleted, and the boolean outcome is handed to
                // NoContentOrNotFound to pick the response.
                var success = await _userService.SoftDeleteUserAsync(user);
                return NoContentOrNotFound(success);
            }, user.MasterPartitionId);

            return result;
        }

        [HttpDelete]
        [SwaggerResponse(204, "No Content")]
        public async Task<ActionResult> BulkDelete([FromBody] BulkSoftDeleteCommand command)
        {
            var partition = await PartitionService.GetAsync(command.PartitionGlobalId);
            var partitionError = ValidatePartition(partition);
            if (partitionError is not null)
            {
                return BadRequest(partitionError);
            }

            var result = await AuthorizePartitionAsync(async () =>
            {
                // Deletion is scoped to the validated partition's internal Id; the response is 204
                // whenever the call completes, since its outcome is not inspected.
                await _userService.BulkSoftDeleteUsersAsync(command.UserIds, partition.Id);
                return NoContent();
            }, command.PartitionGlobalId);

            return result;
        }

        [SwaggerResponse(200, "Success", typeof(IdentityResult))]
        [SwaggerResponse(400, "Bad Request", typeof(IdentityResult))]
        [HttpPost("{userId}/changepassword")]
        public async Task<ActionResult<IdentityResult>> ChangePassword([FromRoute] Guid userId,
            [FromBody] ChangeUserPasswordCommand command)
        {
            var user = await _userService.GetUserAsync(userId);
            if (user is null)
            {
                return NotFound(ApiError.EntityNotFound());
            }

            var result = await AuthorizePartitionAsync(async () =>
            {
                // The old password is passed along with the new one for the service to check; a
                // failed IdentityResult becomes a 400 carrying its errors.
                var identityResult = await _userService.ChangeUserPasswordAsync(user, command.OldPassword,
                    command.NewPassword);
                return GenerateIdentityResult(identityResult);
            }, user.MasterPartitionId);

            return result;
        }
        
        /// <summary>
        /// Maps an IdentityResult to 200 or 400 and returns the same object as the body in both
        /// cases, so callers read Succeeded and Errors the same way.
        /// </summary>
        private ActionResult GenerateIdentityResult(IdentityResult result)
        {
            if (result.Succeeded)
            {
                return Ok(result);
            }

            return BadRequest(result);
        }

        /// <summary>
        /// Returns null when the partition is acceptable, otherwise a failed IdentityResult. A null
        /// partition always fails; with the setting at PartitionType.Any every existing partition
        /// passes, otherwise the partition's Type must equal the configured one.
        /// </summary>
        private IdentityResult ValidatePartition(Partition partition)
        {
            if (partition is not null &&
                (_appSettings.UserMasterPartitionType == PartitionType.Any || partition.Type == _appSettings.UserMasterPartitionType))
            {
                return null;
            }

            var result = IdentityResult.Failed(new IdentityError
            {
                Code = "InvalidPartition", Description = Resource.InvalidPartition
            });
            return result;
        }

        /// <summary>
        /// users defaults to null for early failures and then becomes an empty sequence, so the
        /// response's Users is never null; the status is 200 or 400 from result.Succeeded alone.
        /// </summary>
        private ActionResult GenerateCreateUsersResult(IdentityResult result,
            IEnumerable<ApplicationUser> users = null)
        {
            CreateUsersCommandResult commandResult = new()
            {
                Result = result,
                Users = users is null ? Enumerable.Empty<UserDto>() : Mapper.Map<IEnumerable<UserDto>>(users)
            };
            if (result.Succeeded)
            {
                return Ok(commandResult);
            }

            return BadRequest(commandResult);
        }
    }
}
