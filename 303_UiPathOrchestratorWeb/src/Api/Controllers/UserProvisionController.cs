/*
 * Exposes two internal endpoints that let an organization-level administrator provision directory
 * users. One lists the tenants a directory user belongs to, and the other maps that user's login
 * into a named tenant. Both pass the directory work to the injected user mapper and only shape the
 * HTTP response. Under the OrganizationAdministrator scope, the authorization helper rejects any
 * caller whose session carries a tenant. MapLogin therefore resolves the tenant by name and
 * switches the unit of work into it before mapping.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Uow;
using Abp.MultiTenancy;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Security.Auth.Common.UserMapping;
using UiPath.Orchestrator.Web.Api.Api.Models;
using UiPath.Orchestrator.Web.Api.Model.UserProvision;
using UiPath.Orchestrator.Web.Common.Attributes;
using UiPath.Orchestrator.Web.Common.Authorization;
using UiPath.Orchestrator.Web.Common.Controllers;

namespace UiPath.Orchestrator.Web.Api.Controllers
{
    [ApiController]
    [Route("api/[controller]/[action]")]
    [InternalApi]
    [UiPathApiAuthorize(Scopes = AllowedScopes.OrganizationAdministrator)]
    [MaintenanceExempt]
    public class UserProvisionController : UiApiController
    {
        private readonly IDirectoryUserMapper _directoryUserMapper;
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        private readonly ITenantCache _tenantCache;

        public UserProvisionController(IDirectoryUserMapper directoryUserMapper, IUnitOfWorkManager unitOfWorkManager, ITenantCache tenantCache)
        {
            _directoryUserMapper = directoryUserMapper;
            _unitOfWorkManager = unitOfWorkManager;
            _tenantCache = tenantCache;
        }

        [HttpGet]
        [SwaggerResponse(StatusCodes.Status200OK, Type = typeof(List<UserProvisionTenantDto>))]
        public async Task<IActionResult> GetTenants(string domain, string identifier)
        {
            // Each tenant the mapper returns becomes one DTO; an empty result still answers 200
            // with an empty list.
            var tenants = (await _directoryUserMapper.GetTenantsAsync(domain, identifier))
                .Select(t => new UserProvisionTenantDto { Key = t.Key, DisplayName = t.DisplayName, IsActive = t.IsActive, Name = t.Name }).ToList();

            return Ok(tenants);
        }

        [HttpPost]
        [SwaggerResponse(StatusCodes.Status200OK)]
        [SwaggerResponse(StatusCodes.Status404NotFound)]
        public async Task<IActionResult> MapLogin([FromBody] UserProvisionMapLoginRequest request)
        {
            // The tenant cache turns the name into an id, because the caller's session has no
            // tenant of its own to use.
            var tenantId = _tenantCache.Get(request.TenancyName).Id;

            ExternalLoginResult result;
            // Disposing the returned scope restores the previous tenant, so only the mapping call
            // runs against the named tenant's data.
            using (_unitOfWorkManager.Current.SetTenantId(tenantId))
            {
                result = await _directoryUserMapper.MapLoginAsync(request.Domain, request.Identifier, request.TenancyName);
            }

            // Any result that is not a success, whatever its cause, is reported as 404 rather than
            // a specific error.
            return result.IsSuccess() ? Ok() : NotFound();
        }
    }
}
