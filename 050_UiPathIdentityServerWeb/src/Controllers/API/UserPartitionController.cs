using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Web.Application.Commands;
using UiPath.IdentityServer.Web.Application.Commands.User;
using UiPath.IdentityServer.Web.Application.Dto;
using UiPath.IdentityServer.Web.Application.QueryFilters;
using UiPath.IdentityServer.Web.Attributes;
using AutoMapper;

namespace UiPath.IdentityServer.Web.Controllers.API
{
    /// <summary>
    /// Every action runs behind JWT bearer authentication and model validation, and then checks
    /// access to the partition it names before touching any data.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    [ValidateModel]
    [Authorize(AuthenticationSchemes = JwtBearerDefaults.AuthenticationScheme)]
    public class UserPartitionController : PartitionAuthorizationBaseApiController
    {
        /// <summary>
        /// Both services are resolved per request by dependency injection; the authorization
        /// service, partition service and mapper are held by the base controller.
        /// </summary>
        private readonly IUserService _userService;
        private readonly IUserPartitionService _userPartitionService;

        public UserPartitionController(
            IAuthorizationService authorizationService,
            IUserService userService,
            IMapper mapper,
            IPartitionService partitionService,
            IUserPartitionService userPartitionService) : base(authorizationService, partitionService, mapper)
        {
            _userService = userService;
            _userPartitionService = userPartitionService;
        }
        /// <summary>
        /// Get Partition's Users
        /// </summary>
        /// <param name="searchTerm">Search term to filter the users by</param>
        /// <param name="pagingOptions">The options used for paging</param>
        /// <param name="sortOptions">The sorting options used to sort the results</param>
        /// <response code="200">Users in partition returned</response>
        /// <response code="403">The requested resource doesn't belong to the client partition, or the user making the request doesn't have permission to access the resource</response>
        [HttpGet("users/{partitionGlobalId}")]
        public async Task<ActionResult<PagedResultDto<UserDto>>> GetPartitionUsers([FromRoute] Guid partitionGlobalId, [FromQuery] string searchTerm, [FromQuery] PagingOptionsDto pagingOptions, [FromQuery]SortOptionsDto<UserDto> sortOptions)
        {
            // The body runs only if the caller is authorized for the partition in the route;
            // otherwise the base controller supplies the forbidden result.
            return await AuthorizePartitionAsync(
                async () =>
                {
                    // With no sort field given, the users are ordered by LegacyId ascending, so
                    // paging stays stable across requests.
                    if (string.IsNullOrEmpty(sortOptions.SortBy))
                        sortOptions = new SortOptionsDto<UserDto>
                        {
                            SortBy = "LegacyId",
                            SortOrder = SortOrderDto.Asc
                        };

                    // The web paging and sort models are mapped to the application filtering types
                    // before the service query. A null search term is passed through unchanged.
                    var users = await _userPartitionService.GetPartitionUsersAsync(partitionGlobalId,
                        this.Mapper.Map<UiPath.IdentityServer.Application.Filtering.PagingOptions>(pagingOptions),
                        this.Mapper.Map<UiPath.IdentityServer.Application.Filtering.SortOptions>(sortOptions),
                        searchTerm);

                    return Ok(this.Mapper.Map<PagedResultDto<UserDto>>(users));
                },
                partitionGlobalId);
        }

        /// <summary>
        /// Returns a collection of the user's partitions.
        /// </summary>
        /// <param name="userId">The user's id</param>
        /// <param name="pagingOptions">The options used for paging</param>
        /// <response code="200">User's in partitions returned</response>
        /// <response code="403">The requested resource doesn't belong to the client partition, or the user making the request doesn't have permission to access the resource</response>
        [HttpGet("partitions/{userId}")]
        public async Task<ActionResult<PagedResultDto<PartitionDto>>> GetUserPartitions([FromRoute] Guid userId, [FromQuery] PagingOptionsDto pagingOptions)
        {
            // The user is loaded first because authorization is checked against the user's master
            // partition, not against any partition in the request.
            var user = await _userService.GetUserAsync(userId);
            // An unknown user gets 400 rather than 404, and no authorization check happens before
            // this response.
            if (user == null)
            {
                return BadRequest($"Cannot find user: {userId}.");
            }

            // Only callers allowed on the user's master partition may list that user's partitions.
            return await AuthorizePartitionAsync(
                async () =>
                {
                    var partitions = await _userPartitionService.GetUserPartitionsAsync(userId, this.Mapper.Map<UiPath.IdentityServer.Application.Filtering.PagingOptions>(pagingOptions));
                    return Ok(this.Mapper.Map<PagedResultDto<PartitionDto>>(partitions));
                },
                user.MasterPartitionId);
        }

        /// <summary>
        /// Adds a user to a partition
        /// </summary>
        /// <param name="command">The data used to add a user to a partition</param>
        /// <response code="200">User added to partition successfully</response>
        /// <response code="403">The requested resource doesn't belong to the client partition, or the user making the request doesn't have permission to access the resource</response>
        [HttpPost]
        public async Task<ActionResult> AddUserToPartition([FromBody] CreateUserPartitionCommand command)
        {
            // Authorization is checked against the target partition from the command body, not
            // against the user's own partition.
            var result = await AuthorizePartitionAsync(async () =>
            {
                await _userPartitionService.AddUserToPartitionAsync(command.UserId, command.PartitionGlobalId);
                return Ok();
            }, command.PartitionGlobalId);

            return result;
        }

        /// <summary>
        /// Removes a user from a partition
        /// </summary>
        /// <response code="200">User removed from partition successfully</response>
        /// <response code="400">An error occurred during the execution</response>
        /// <response code="403">The requested resource doesn't belong to the client partition, or the user making the request doesn't have permission to access the resource</response>
        [HttpDelete]
        public async Task<ActionResult> RemoveUserFromPartition([FromQuery] Guid partitionGlobalId, [FromQuery] Guid userId)
        {
            // Removal needs access to the partition the user is being removed from, which is taken
            // from the query string.
            var result = await AuthorizePartitionAsync(async () =>
            {
                await _userPartitionService.RemoveUserFromPartitionAsync(userId, partitionGlobalId);
                return Ok();
            }, partitionGlobalId);

            return result;
        }
    }
}
