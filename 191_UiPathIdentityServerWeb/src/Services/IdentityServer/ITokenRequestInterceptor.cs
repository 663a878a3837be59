/*
 * Hook for IdentityServer custom token request validation: a synchronous check decides whether to
 * intercept, and an asynchronous method then handles the context.
 */
using System.Threading.Tasks;

namespace UiPath.IdentityServer.Web.Services.IdentityServer
{
    public interface ITokenRequestInterceptor
    {
        bool ShouldIntercept(IdentityServer4.Validation.CustomTokenRequestValidationContext context);
        Task InterceptAsync(IdentityServer4.Validation.CustomTokenRequestValidationContext context);
    }
}
