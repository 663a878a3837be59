/*
 * Serves a bearer-authenticated GET endpoint that returns one page of a user's login attempts. The
 * action fills in a default sort, loads the user to learn their master partition, then runs the
 * audit query inside the base controller's partition authorization wrapper. Paging and sort DTOs
 * are mapped to service-level options with AutoMapper, and the paged result is mapped back to
 * DTOs.
 */
using System;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using UiPath.IdentityServer.Application.Filtering;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Web.Application.Dto;
using UiPath.IdentityServer.Web.Application.Errors;
using UiPath.IdentityServer.Web.Application.QueryFilters;
using UiPath.IdentityServer.Web.Attributes;

namespace UiPath.IdentityServer.Web.Controllers.API
{
    [Route("api/User/{userId}")]
    [ApiController]
    [ValidateModel]
    [Authorize(AuthenticationSchemes = "Bearer")]
    public class UserLoginAttemptController : PartitionAuthorizationBaseApiController
    {
        private readonly IAuditService _auditService;
        private readonly IUserService _userService;

        public UserLoginAttemptController(IAuthorizationService authorizationService, IAuditService auditService, IUserService userService,
            IPartitionService partitionService, IMapper mapper) : base(authorizationService, partitionService, mapper)
        {
            _auditService = auditService;
            _userService = userService;
        }

        [HttpGet("loginAttempts")]
        public async Task<ActionResult<PagedResultDto<UserLoginAttemptDto>>> GetLoginAttempts(
            [FromRoute] Guid userId,
            [FromQuery] string userSID,
            [FromQuery] PagingOptionsDto pagingOptions,
            [FromQuery] SortOptionsDto<UserLoginAttemptDto> sortOptions,
            [FromQuery] DateTimeOffset? since = null)
        {
            // Default sorting is Descending by timestamps
            if (string.IsNullOrEmpty(sortOptions.SortBy))
            {
                // The whole object is replaced, so a caller's SortOrder is dropped when SortBy is
                // empty: for example ?sortOrder=Asc with no sortBy still yields CreationTime
                // descending.
                sortOptions = new SortOptionsDto<UserLoginAttemptDto>()
                {
                    SortBy = nameof(UserLoginAttemptDto.CreationTime),
                    SortOrder = SortOrderDto.Desc,
                };
            }

            // The lookup runs before the partition check, so an unknown userId returns 404 without
            // reaching AuthorizePartitionAsync.
            var user = await _userService.GetUserAsync(userId);
            if (user is null)
            {
                return NotFound(ApiError.EntityNotFound());
            }

            // The user's MasterPartitionId is handed to the base controller's wrapper along with
            // the query lambda.
            return await AuthorizePartitionAsync(async () =>
            {
                // userSID and since are forwarded unchanged, including when they are null.
                var userLoginAttempts = await _auditService.GetLoginAttemptsAsync(
                    userId,
                    userSID,
                    Mapper.Map<PagingOptions>(pagingOptions),
                    Mapper.Map<SortOptions>(sortOptions),
                    since);

                return OkOrNotFound(Mapper.Map<PagedResultDto<UserLoginAttemptDto>>(userLoginAttempts));
            }, user.MasterPartitionId);
        }
    }
}
