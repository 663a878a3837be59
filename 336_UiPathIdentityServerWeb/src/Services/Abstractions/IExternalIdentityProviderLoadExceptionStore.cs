/*
 * Contract for storing errors raised while loading external identity providers, written in bulk
 * and read back per scheme.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.IdentityServer.Web.Services.Abstractions
{
    public interface IExternalIdentityProviderLoadExceptionStore
    {
        Task<string> GetProvidersLoadExceptionsAsync(string idpScheme);
        Task SetProviderExceptionAsync(Dictionary<string,string> exceptions);
    }
}
