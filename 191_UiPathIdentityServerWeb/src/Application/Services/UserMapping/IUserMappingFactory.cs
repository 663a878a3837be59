/*
 * Contract for getting the external user mapping service that matches a given login provider name.
 */
using UiPath.IdentityServer.Web.Application.Services.Interfaces;

namespace UiPath.IdentityServer.Web.Application.Services.UserMapping
{
    public interface IUserMappingFactory
    {
        IExternalUserMappingService GetExternalUserMappingService(string loginProvider);
    }
}
