/*
 * Issues the short-lived id_token that TokenController's Kibana GET flow redirects with. The
 * Kibana manager decodes the login hint into a set of user values, and these become the subject,
 * email, name and group claims. The nonce and state from the request are added as well. The OAuth
 * access token entry points of the base class are deliberately unsupported and throw
 * NotSupportedException, so this issuer can be used only through GetIdentityTokenInternal.
 */
using System;
using System.Security.Claims;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Orchestrator.Security.IdentityProvider.Model;
using System.Web;
using UiPath.Orchestrator.Security.IdentityProvider.Dto;

namespace UiPath.Orchestrator.Security.IdentityProvider
{
    public class ElasticSearchTokenIssuer : TokenIssuer
    {
        private readonly IKibanaManager _kibanaManager;
        public ElasticSearchTokenIssuer(IKibanaManager kibanaManager, IdentityProviderSettings settings) : base(settings)
        {
            _kibanaManager = kibanaManager;
        }

        public async Task<string> GetIdentityTokenInternal(string state, string nonce, string clientId, string userData)
        {
            var claims = new ClaimsIdentity();
            // The decoded result is read by the keys "sub", "email", "fullName" and "group", so
            // all four must be present for the claims to build.
            var decodedClaims = await _kibanaManager.DecodeUserDataAsync(userData);
            claims.AddClaims(new[]
            {
                new Claim(IdentityProviderConstants.ClaimTypes.Subject, decodedClaims["sub"]),
                new Claim(IdentityProviderConstants.ClaimTypes.Email, decodedClaims["email"]),
                new Claim(IdentityProviderConstants.ClaimTypes.Name, decodedClaims["fullName"]),
                new Claim(IdentityProviderConstants.ClaimTypes.Group, decodedClaims["group"]),
                new Claim(IdentityProviderConstants.ClaimTypes.Nonce, nonce),
                new Claim(IdentityProviderConstants.ClaimTypes.State, state),
            });

            //Kibana requires id_tokens to have an audience and authorized party same as the client id
            return GenerateToken(claims, clientId, clientId, (int)TimeSpan.FromHours(1).TotalSeconds).Token;

        }

        public override Task<AccessToken> GetAccessTokenAsync(AccessTokenRequestDto accessTokenRequest)
        {
            throw new NotSupportedException();
        }
        public override Task<AccessToken> GetAccessTokenInternalAsync(AccessTokenRequestDto accessTokenRequest)
        {
            throw new NotSupportedException();
        }
    }
}
