/*
 * Answers which organizations a login is linked to, looked up by login provider, provider key and
 * email through the user-orgs mapping service. The global and local endpoints take these three
 * values from the query string, while the token endpoint derives them from the caller's own
 * claims. Unlike the other API controllers, this one derives directly from Controller and uses no
 * mapper.
 */
using System;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using UiPath.IdentityServer.Application.Helpers;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.Web.Attributes;

namespace UiPath.IdentityServer.Web.Controllers.API
{
    [Route("api/[controller]")]
    [ApiController]
    [ValidateModel]
    [Authorize(AuthenticationSchemes = AuthSchemes)]
    public class UserOrgsController : Controller
    {
        /// <summary>
        /// Comma-separated scheme list, so the controller accepts a caller authenticated by either
        /// the Auth0 or the Bearer scheme.
        /// </summary>
        private const string AuthSchemes = "Auth0,Bearer";
        
        private readonly IUserOrgsMappingService _userOrgsMappingService;

        public UserOrgsController(IUserOrgsMappingService userOrgsMappingService)
        {
            _userOrgsMappingService = userOrgsMappingService;
        }

        [HttpGet("userOrgsGlobal")]
        public async Task<ActionResult<System.Collections.Generic.List<OrganizationInfo>>> GetUserOrgsGlobal([FromQuery] string loginProvider,
            [FromQuery] string providerKey,
            [FromQuery] string email)
        {
            // Any exception from the global lookup becomes a bare 500 with no body; the two local
            // endpoints have no such handler and let exceptions propagate.
            try
            {
                var orgs = await _userOrgsMappingService.GetUserOrganizationsGlobalAsync(loginProvider,
                    providerKey,
                    email);
                return Ok(orgs);
            }
            catch (Exception)
            {
                return StatusCode(500);
            }
        }

        [HttpGet("userOrgsLocal")]
        public async Task<ActionResult<System.Collections.Generic.List<OrganizationInfo>>> GetUserOrgsLocal([FromQuery] string loginProvider,
            [FromQuery] string providerKey,
            [FromQuery] string email)
        {
            var orgs = await _userOrgsMappingService.GetUserOrganizationsLocalAsync(loginProvider,
                providerKey,
                email);
            return Ok(orgs);
        }

        [HttpGet("userOrgsLocalByAuth0Token")]
        public async Task<ActionResult<System.Collections.Generic.List<OrganizationInfo>>> UserOrgsLocalByAuth0Token()
        {
            var user = HttpContext.User;
            
            // get email and sub from token
            var email = ClaimHelper.GetEmail(user.Claims);
            // The subject comes from the NameIdentifier claim; if that claim is absent, sub is
            // null and is passed on unchanged as the provider key.
            var sub = user.Claims.FirstOrDefault(x => x.Type == ClaimTypes.NameIdentifier)?.Value;
            // The provider name is fixed here rather than taken from the request, so the lookup
            // always pairs the token's subject with the oidc provider.
            const string provider = "oidc";
            
            // get orgs
            var orgs = await _userOrgsMappingService.GetUserOrganizationsLocalAsync(provider,
                sub,
                email);
            return Ok(orgs);
        }
    }
}
