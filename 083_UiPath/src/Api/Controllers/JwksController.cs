/*
 * Serves the JSON Web Key Set at the well-known Jwks.json path under api/auth. The single GET
 * action returns whatever key set the token service builds, with no filtering or caching here, so
 * the keys clients can check signatures against come wholly from that service.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.IdentityModel.Tokens;
using Swashbuckle.AspNetCore.Annotations;
using UiPath.Orchestrator.Security.IdentityProvider.Services;
using UiPath.Orchestrator.Web.Common.Attributes;
using UiPath.Orchestrator.Web.Common.Controllers;

namespace UiPath.Api.Controllers
{
    [ApiController]
    [InternalApi]
    public class JwksController : UiApiController
    {
        private readonly ITokenService _tokenService;

        public JwksController(ITokenService tokenService)
        {
            _tokenService = tokenService;
        }

        /// <summary>
        /// Returns OpenId Connect jwks
        /// </summary>
        /// <returns>JWKS document</returns>
        /// <response code="200">Returned when operation succeeds</response>
        [HttpGet]
        [SwaggerResponse(200, Type = typeof(JsonWebKeySet))]
        [Route("api/auth/.well-known/Jwks.json")]
        public JsonWebKeySet Get()
        {
            return _tokenService.GetJsonWebKeySet();
        }
    }
}
