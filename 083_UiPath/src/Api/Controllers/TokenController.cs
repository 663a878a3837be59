/*
 * Exposes the token endpoint at api/auth/oauth/token in three forms. The JSON POST and the
 * form-encoded POST share one private path: the request is mapped to a DTO with AutoMapper, the
 * feature flag in the identity provider settings is checked, and the token service issues the
 * token. The GET action serves only the Kibana id_token flow. It builds an
 * ElasticSearchTokenIssuer on the spot from the Kibana manager and the settings, and then
 * redirects back with the token. Every failure there becomes a BadRequestException with the
 * KibanaIntegrationMisconfigured code.
 */
using System;
using System.Threading.Tasks;
using Abp.Runtime.Caching;
using Abp.UI;
using AutoMapper;
using Castle.Core.Logging;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Swashbuckle.AspNetCore.Annotations;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Orchestrator.Resources.Enums;
using UiPath.Orchestrator.Security.IdentityProvider.Model;
using UiPath.Orchestrator.Security.IdentityProvider.Services;
using UiPath.Orchestrator.Web.Common.Controllers;
using UiPath.Orchestrator.Security.IdentityProvider;
using UiPath.Orchestrator.Security.IdentityProvider.Dto;
using System.Web;

namespace UiPath.Api.Controllers
{
    [ApiController]
    [Route("api/auth/oauth/token")]
    public class TokenController : UiApiController
    {
        private readonly ITokenService _tokenService;
        private readonly IKibanaManager _kibanaManager;
        private readonly ILogger _logger;
        private readonly IMapper _mapper;
        /// <summary>
        /// Taken from IOptions once in the constructor, so every request handled by this instance
        /// sees the same settings snapshot.
        /// </summary>
        private readonly IdentityProviderSettings _settings;

        public TokenController(ITokenService tokenService, IKibanaManager kibanaManager, ILogger logger, IMapper mapper, IOptions<IdentityProviderSettings> settings)
        {
            _tokenService = tokenService;
            _kibanaManager = kibanaManager;
            _logger = logger;
            _mapper = mapper;
            _settings = settings.Value;
        }

        /// <summary>
        /// Returns an access token based on the scope and apikey provided
        /// </summary>
        /// <param name="accessTokenRequest"></param>
        /// <returns>Access Token</returns>
        /// <response code="200">Returned when operation succeeds</response>
        /// <response code="400">Request is invalid</response>
        [HttpPost]
        [SwaggerResponse(200, Type = typeof(AccessToken))]
        [SwaggerResponse(400)]
        [Consumes("application/json")]
        public Task<AccessToken> Post([FromBody] AccessTokenRequest accessTokenRequest)
        {
            // Both POST actions differ only in their Consumes type and model binding source, so
            // JSON and form clients get the same token logic.
            return GetAccessTokenAsync(accessTokenRequest);
        }

        /// <summary>
        /// Used for Access Token retrieval from an OAuth Client
        /// </summary>
        [HttpPost]
        [Consumes("application/x-www-form-urlencoded")]
        public Task<AccessToken> PostForm([FromForm] AccessTokenRequest accessTokenRequest)
        {
            return GetAccessTokenAsync(accessTokenRequest);
        }

        /// <summary>
        /// Used for Kibana only. Do not use.
        /// </summary>
        [HttpGet]
        [SwaggerResponse(302)]
        [SwaggerResponse(400)]
        public async Task<IActionResult> Get([FromQuery(Name = "response_type")]string responseType = "", [FromQuery(Name = "redirect_uri")]string redirect = "", [FromQuery(Name = "client_id")]string clientId = "", [FromQuery(Name = "login_hint")] string userData = "", [FromQuery]string nonce = "", [FromQuery]string state = "")
        {
            try
            {
                // Both conditions must hold. Any other response_type, or a redirect_uri the Kibana
                // manager rejects, skips the block and falls through to the throw after the catch.
                if (responseType == "id_token" && _kibanaManager.ValidRedirect(redirect))
                {
                    var elasticSearchTokenIssuer = new ElasticSearchTokenIssuer(_kibanaManager, _settings);
                    // Form and query decoding turn '+' into a space, so the spaces are turned back
                    // into '+' before the login hint goes to DecodeUserDataAsync. For example, a
                    // received "ab cd" is passed on as "ab+cd".
                    var token = await elasticSearchTokenIssuer.GetIdentityTokenInternal(state, nonce, clientId, userData.Replace(' ', '+'));
                    // State and nonce are URL-encoded, and the token is appended as returned by
                    // the issuer. The redirect target is the redirect_uri checked above.
                    return Redirect(redirect + "?state=" + HttpUtility.UrlEncode(state) +"&nonce=" + HttpUtility.UrlEncode(nonce) +"&id_token=" + token);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the issuer or the redirect is logged at Info level with its
                // details. The client then gets only a generic localized error key.
                _logger.Info("Exception while trying to authenticate user in Kibana", ex);
                throw new BadRequestException(ErrorCode.KibanaIntegrationMisconfigured, "Identity_TokenGenerationInternalError");
            }

            // This lies outside the try block, so the catch above does not intercept it. It is
            // reached when the request is not a valid id_token request.
            throw new BadRequestException(ErrorCode.KibanaIntegrationMisconfigured, "KibanaIntegration_Misconfigured");
        }

        private async Task<AccessToken> GetAccessTokenAsync(AccessTokenRequest accessTokenRequest)
        {
            // Mapping runs before the Enabled check. AccessTokenMappingProfile supplies the field
            // mapping: client_id to ClientId and so on.
            var tokenServiceDto = _mapper.Map<AccessTokenRequest, AccessTokenRequestDto>(accessTokenRequest);

            // When the feature is disabled, every POST fails with Identity_FeatureNotEnabled
            // whatever its content.
            if (!_settings.Enabled)
            {
                throw new BadRequestException(ErrorCode.BadRequest, LocalizableMessage.Create("Identity_FeatureNotEnabled"));
            }

            return await _tokenService.GetAccessTokenAsync(tokenServiceDto);
        }
    }
}
