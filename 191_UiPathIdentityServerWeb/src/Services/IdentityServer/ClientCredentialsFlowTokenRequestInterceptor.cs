/*
 * Token request interceptor for client credentials requests only. It marks the request as an
 * invalid client, with localized error text, when the client does not require a secret.
 */
using System.Threading.Tasks;
using UiPath.IdentityServer.Application.Services;
using UiPath.IdentityServer.Resources.Server;

namespace UiPath.IdentityServer.Web.Services.IdentityServer
{
    public class ClientCredentialsFlowTokenRequestInterceptor : ITokenRequestInterceptor
    {
        public bool ShouldIntercept(IdentityServer4.Validation.CustomTokenRequestValidationContext context)
        {
            return context.Result.ValidatedRequest.GrantType == IdentityServer4.Models.GrantType.ClientCredentials;
        }

        public Task InterceptAsync(IdentityServer4.Validation.CustomTokenRequestValidationContext context)
        {
            // Clients with RequireClientSecret off are refused; clients that require a secret pass
            // through with the result untouched.
            if (!context.Result.ValidatedRequest.Client.RequireClientSecret)
            {
                context.Result.IsError = true;
                context.Result.Error = Resource.InvalidClient;
                context.Result.ErrorDescription = Resource.ClientMustRequireSecret;
            }
            return Task.CompletedTask;
        }
    }
}
