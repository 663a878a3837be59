/*
 * Publishes the OpenID Connect discovery document at the well-known path under api/auth. The
 * single GET action passes straight through to the token service and returns its configuration
 * object unchanged, so the content of the document is decided entirely by that service, and the
 * controller adds only routing, the Swagger contract and its place in the internal API.
 */
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;
using UiPath.Orchestrator.Security.IdentityProvider.Model;
using UiPath.Orchestrator.Security.IdentityProvider.Services;
using UiPath.Orchestrator.Web.Common.Attributes;
using UiPath.Orchestrator.Web.Common.Controllers;

namespace UiPath.Api.Controllers
{
    [ApiController]
    [InternalApi]
    public class ConfigurationController : UiApiController
    {
        private readonly ITokenService _tokenService;

        /// <summary>
        /// The token service arrives through constructor injection and is only read afterwards.
        /// </summary>
        public ConfigurationController(ITokenService tokenService)
        {
            _tokenService = tokenService;
        }

        /// <summary>
        /// Get the OpenId configuration
        /// </summary>
        /// <returns>JSON with properties for the exiting endpoints</returns>
        /// <response code="200">Returned when operation succeeds</response>
        [HttpGet]
        [SwaggerResponse(200, Type = typeof(OpenIdConnectConfiguration))]
        [Route("api/auth/.well-known/openid-configuration")]
        public OpenIdConnectConfiguration Get()
        {
            return _tokenService.GetOpenIdConfiguration();
        }
    }
}
