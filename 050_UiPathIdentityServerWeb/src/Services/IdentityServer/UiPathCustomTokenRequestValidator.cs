using System.Collections.Generic;
using System.Threading.Tasks;
using IdentityServer4.Validation;

namespace UiPath.IdentityServer.Web.Services.IdentityServer
{
    /// <summary>
    /// Hands a validated token request to each registered interceptor that wants it, in
    /// registration order; the first one that marks the result as an error ends the run.
    /// </summary>
    public class UiPathCustomTokenRequestValidator : ICustomTokenRequestValidator
    {
        private readonly IEnumerable<ITokenRequestInterceptor> _interceptors;

        public UiPathCustomTokenRequestValidator(IEnumerable<ITokenRequestInterceptor> interceptors)
        {
            _interceptors = interceptors;
        }

        public async Task ValidateAsync(CustomTokenRequestValidationContext context)
        {
            foreach (var interceptor in _interceptors)
            {
                if (context.Result.IsError)
                {
                    return;
                }

                if (interceptor.ShouldIntercept(context))
                {
                    await interceptor.InterceptAsync(context);
                }
            }
        }
    }
}
