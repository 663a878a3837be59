using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Microsoft.IdentityModel.Tokens;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Security.IdentityProvider.Dto;
using UiPath.Orchestrator.Security.IdentityProvider.Model;

namespace UiPath.Orchestrator.Security.IdentityProvider
{
    /// <summary>
    /// Issues tokens signed (RS256) with the identity provider's certificate.
    /// </summary>
    public abstract class TokenIssuer
    {
        protected TokenIssuer(IdentityProviderSettings settings)
        {
            Settings = settings;
        }

        protected IdentityProviderSettings Settings { get; }

        public abstract Task<AccessToken> GetAccessTokenAsync(AccessTokenRequestDto accessTokenRequest);

        public abstract Task<AccessToken> GetAccessTokenInternalAsync(AccessTokenRequestDto accessTokenRequest);

        protected void ValidateScope(string scope)
        {
            if (string.IsNullOrEmpty(scope) || Settings.ValidScopes == null || !Settings.ValidScopes.Contains(scope))
            {
                throw new TokenIssuerException(Translate("Identity_InvalidScope"));
            }
        }

        protected ClientApplicationSettings GetApplicationSettings(string clientId)
        {
            var expiration = Guid.TryParse(clientId, out var id) ? Settings.ClientApplications?[ConfigurationHelper.GetJwtExpirationInSecondsKey(id)] : null;
            if (!int.TryParse(expiration, out var expirationInSeconds))
            {
                throw new TokenIssuerException(Translate("Identity_InvalidClientId"));
            }

            return new ClientApplicationSettings
            {
                ClientId = id,
                DisplayName = Settings.ClientApplications[ConfigurationHelper.GetDisplayNameKey(id)],
                JwtExpirationInSeconds = expirationInSeconds,
            };
        }

        protected AccessToken GenerateToken(ClaimsIdentity claims, string audience, string authorizedParty, int expirationInSeconds)
        {
            claims.AddClaims(new[]
            {
                new Claim(IdentityProviderConstants.ClaimTypes.Audience, audience),
                new Claim(IdentityProviderConstants.ClaimTypes.AuthorizedParty, authorizedParty),
                new Claim(IdentityProviderConstants.ClaimTypes.Version, Settings.Version ?? IdentityProviderConstants.DefaultVersion.ToString()),
            });

            var now = DateTime.UtcNow;
            var handler = new JwtSecurityTokenHandler();
            var token = handler.CreateToken(new SecurityTokenDescriptor
            {
                Issuer = Settings.Authority,
                Subject = claims,
                IssuedAt = now,
                NotBefore = now,
                Expires = now.AddSeconds(expirationInSeconds),
                SigningCredentials = new X509SigningCredentials(GetSigningCertificate(Settings), IdentityProviderConstants.RS256TokenSigningAlgorithm),
            });

            return new AccessToken
            {
                Token = handler.WriteToken(token),
                TokenType = IdentityProviderConstants.Bearer,
                ExpiresIn = expirationInSeconds,
                Scope = audience,
            };
        }

        /// <summary>
        /// The signing certificate: the one given in the settings, else the current thumbprint's in the certificate store.
        /// </summary>
        internal static X509Certificate2 GetSigningCertificate(IdentityProviderSettings settings)
        {
            if (string.IsNullOrEmpty(settings.SigningCertificate) && !string.IsNullOrEmpty(settings.CurrentTokenThumbprint))
            {
                return CertificateHelper.GetCertificates(settings, new[] { settings.CurrentTokenThumbprint }).FirstOrDefault()
                    ?? throw new TokenIssuerException(Translate("Identity_CertificatesNotFoundException"));
            }

            return CertificateHelper.GetCertificateFromString(settings.SigningCertificate);
        }

        private static string Translate(string resource) => LocalizableMessage.Create(resource).ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
