using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Abp.Runtime.Session;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using UiPath.Orchestrator.Application.Robot.Interfaces;
using UiPath.Orchestrator.Application.Users;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Services.MultiTenancy;
using UiPath.Orchestrator.Security.IdentityProvider.Dto;
using UiPath.Orchestrator.Security.IdentityProvider.Model;

namespace UiPath.Orchestrator.Security.IdentityProvider.Services
{
    /// <summary>
    /// The internal identity provider: client-credentials tokens, its signing keys and its discovery document.
    /// </summary>
    public class TokenService : ITokenService
    {
        public const string ClientCredentialsGrantType = "client_credentials";

        private readonly IdentityProviderSettings _settings;
        private readonly IAbpSession _abpSession;
        private readonly IUserService _userService;
        private readonly IRobotAuthenticator _robotAuthenticator;
        private readonly ITenantManager _tenantManager;

        public TokenService(IOptions<IdentityProviderSettings> settings, IAbpSession abpSession, IUserService userService, IRobotAuthenticator robotAuthenticator, ITenantManager tenantManager)
        {
            _settings = settings.Value;
            _abpSession = abpSession;
            _userService = userService;
            _robotAuthenticator = robotAuthenticator;
            _tenantManager = tenantManager;
        }

        /// <summary>
        /// A robot's token for its key as client secret; without a secret, a token for the signed-in user.
        /// </summary>
        public Task<AccessToken> GetAccessTokenAsync(AccessTokenRequestDto accessTokenRequest)
        {
            if (accessTokenRequest.GrantType != ClientCredentialsGrantType)
            {
                throw new TokenIssuerException(LocalizableMessage.Create("Identity_InvalidGrantType").ToString(System.Globalization.CultureInfo.InvariantCulture));
            }

            var issuer = new ClientCredentialsTokenIssuer(_abpSession, _userService, _robotAuthenticator, _tenantManager, _settings);
            return string.IsNullOrEmpty(accessTokenRequest.ClientSecret)
                ? issuer.GetAccessTokenInternalAsync(accessTokenRequest)
                : issuer.GetAccessTokenAsync(accessTokenRequest);
        }

        public JsonWebKeySet GetJsonWebKeySet()
        {
            var keySet = new JsonWebKeySet();
            foreach (var certificate in GetSigningCertificates())
            {
                var key = JsonWebKeyConverter.ConvertFromX509SecurityKey(new X509SecurityKey(certificate), representAsRsaKey: true);
                key.Use = "sig";
                key.Alg = IdentityProviderConstants.RS256TokenSigningAlgorithm;
                keySet.Keys.Add(key);
            }

            return keySet;
        }

        public OpenIdConnectConfiguration GetOpenIdConfiguration()
        {
            var authority = (_settings.Authority ?? string.Empty).TrimEnd('/');
            return new OpenIdConnectConfiguration
            {
                Issuer = _settings.Authority,
                JwksUri = authority + "/api/auth/.well-known/Jwks.json",
                TokenEndpoint = authority + "/api/auth/oauth/token",
                ResponseTypesSupported = new[] { IdentityProviderConstants.TokenResponseType },
                SubjectTypesSupported = new[] { IdentityProviderConstants.PublicSubjectType },
                IdTokenSigningAlgValuesSupported = new[] { IdentityProviderConstants.RS256TokenSigningAlgorithm },
                ScopesSupported = _settings.ValidScopes ?? new string[0],
                ClaimsSupported = new[]
                {
                    IdentityProviderConstants.ClaimTypes.Audience, IdentityProviderConstants.ClaimTypes.AuthorizedParty,
                    IdentityProviderConstants.ClaimTypes.IssuedAt, IdentityProviderConstants.ClaimTypes.Expiration,
                    IdentityProviderConstants.ClaimTypes.Subject, IdentityProviderConstants.ClaimTypes.RobotUserId,
                    IdentityProviderConstants.ClaimTypes.Email, IdentityProviderConstants.ClaimTypes.Name,
                    IdentityProviderConstants.ClaimTypes.UiPathTenantId, IdentityProviderConstants.ClaimTypes.Version,
                },
            };
        }

        /// <summary>
        /// The given certificate, else the current and previous thumbprints' certificates in the store.
        /// </summary>
        private IEnumerable<X509Certificate2> GetSigningCertificates()
        {
            if (!string.IsNullOrEmpty(_settings.SigningCertificate))
            {
                return new[] { CertificateHelper.GetCertificateFromString(_settings.SigningCertificate) };
            }

            var thumbprints = new[] { _settings.CurrentTokenThumbprint, _settings.PreviousThumbprint }.Where(t => !string.IsNullOrEmpty(t)).ToArray();
            return CertificateHelper.GetCertificates(_settings, thumbprints);
        }
    }
}
