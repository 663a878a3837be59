/*
 * Serves a paged, sorted list of one user's login attempts under the user's route. Paging and
 * sorting DTOs from the query string are mapped to the application's PagingOptions and SortOptions
 * and passed with userId, userSID and an optional since cutoff to the audit service, and the paged
 * result is mapped back to DTOs.
 */
using System;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using UiPath.IdentityServer.Application.Filtering;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Web.Application.Dto;
using UiPath.IdentityServer.Web.Application.QueryFilters;
using UiPath.IdentityServer.Web.Attributes;

namespace UiPath.IdentityServer.Web.Controllers.API
{
    [Route("api/User/{userId}")]
    [ApiController]
    [ValidateModel]
    [Authorize(AuthenticationSchemes = "Bearer")]
    public class UserLoginAttemptController : BaseApiController
    {
        private readonly IAuditService _auditService;

        public UserLoginAttemptController(IAuditService auditService, IMapper mapper) : base(mapper)
        {
            _auditService = auditService;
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
                // The whole options object is replaced, so a request giving only SortOrder=Asc
                // without SortBy still gets CreationTime descending.
                sortOptions = new SortOptionsDto<UserLoginAttemptDto>()
                {
                    SortBy = nameof(UserLoginAttemptDto.CreationTime),
                    SortOrder = SortOrderDto.Desc,
                };
            }

            var userLoginAttempts = await _auditService.GetLoginAttemptsAsync(
                userId,
                userSID,
                Mapper.Map<PagingOptions>(pagingOptions),
                Mapper.Map<SortOptions>(sortOptions),
                since);

            // The mapped page is handed to OkOrNotFound, which decides the status for it.
            return OkOrNotFound(Mapper.Map<PagedResultDto<UserLoginAttemptDto>>(userLoginAttempts));
        }
    }
}
