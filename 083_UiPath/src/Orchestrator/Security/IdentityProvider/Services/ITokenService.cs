using System.Threading.Tasks;
using Microsoft.IdentityModel.Tokens;
using UiPath.Orchestrator.Security.IdentityProvider.Dto;
using UiPath.Orchestrator.Security.IdentityProvider.Model;

namespace UiPath.Orchestrator.Security.IdentityProvider.Services
{
    public interface ITokenService
    {
        Task<AccessToken> GetAccessTokenAsync(AccessTokenRequestDto accessTokenRequest);

        JsonWebKeySet GetJsonWebKeySet();

        OpenIdConnectConfiguration GetOpenIdConfiguration();
    }
}
