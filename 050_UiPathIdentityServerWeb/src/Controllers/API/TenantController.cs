/*
 * Lists, reads, creates or updates, updates and deletes tenants through the tenant service.
 * Entities are mapped to TenantDto on the way out. The controller inherits no partition checks:
 * access rests on bearer authentication and the full-access tenant policy.
 */
using System;
using System.Collections.Generic;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Web.Application.Dto;
using UiPath.IdentityServer.Web.Attributes;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.Web.Application.Commands.Tenant;
using Microsoft.AspNetCore.Http;
using Swashbuckle.AspNetCore.Annotations;

namespace UiPath.IdentityServer.Web.Controllers.API
{
    [Route("api/[controller]")]
    [ApiController]
    [ValidateModel]
    [Authorize(AuthenticationSchemes = "Bearer")]
    [Authorize(Policy = "TenantAuthorizationFullAccess")]
    public class TenantController : BaseApiController
    {
        private readonly ITenantService _tenantService;

        public TenantController(
            IMapper mapper,
            ITenantService tenantService)
            : base(mapper)
        {
            this._tenantService = tenantService;
        }

        /// <summary>
        /// Maps the full result of GetAllAsync, with no paging or filtering.
        /// </summary>
        [HttpGet]
        public async Task<ActionResult<IEnumerable<TenantDto>>> GetTenants()
        {
            var tenants = await _tenantService.GetAllAsync();

            return Ok(Mapper.Map<IEnumerable<TenantDto>>(tenants));
        }

        [HttpGet("{tenantGlobalId}")]
        public async Task<ActionResult<TenantDto>> GetTenant(
            [FromRoute]Guid tenantGlobalId)
        {
            // A null tenant maps to a null DTO for OkOrNotFound.
            var tenant = await _tenantService.GetAsync(tenantGlobalId);

            return OkOrNotFound(Mapper.Map<TenantDto>(tenant));
        }

        /// <summary>
        /// Always answers 200 with whatever the service returned, whether the tenant was created or
        /// updated.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult<Tenant>> CreateOrUpdateTenant([FromBody]CreateTenantCommand command)
        {
            var tenant = Mapper.Map<Tenant>(command);
            var createdTenant = await _tenantService.CreateOrUpdateAsync(tenant);

            return Ok(Mapper.Map<TenantDto>(createdTenant));
        }

        [HttpPut("{tenantGlobalId}")]
        public async Task<ActionResult> UpdateTenant(Guid tenantGlobalId, [FromBody]UpdateTenantCommand command)
        {
            var tenant = Mapper.Map<Tenant>(command);
            // The route id is set after mapping, so it overrides any id the body supplied.
            tenant.GlobalId = tenantGlobalId;
            var updatedTenant = await _tenantService.UpdateAsync(tenant);

            // A null result from UpdateAsync, mapped to a null DTO, leads to OkOrNotFound's
            // not-found branch.
            return OkOrNotFound(Mapper.Map<TenantDto>(updatedTenant));
        }

        [HttpDelete("{tenantGlobalId}")]
        [SwaggerResponse(StatusCodes.Status204NoContent, "No Content")]
        public async Task<ActionResult> DeleteTenant(
            [FromRoute]Guid tenantGlobalId)
        {
            // Deletion goes through SoftDeleteAsync, and its result picks the response.
            var deleted = await _tenantService.SoftDeleteAsync(tenantGlobalId);

            return NoContentOrNotFound(deleted);
        }
    }
}
