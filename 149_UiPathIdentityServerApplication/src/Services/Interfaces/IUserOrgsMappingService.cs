/*
 * Declares three variants, named local, global and global with cache, of one lookup that takes
 * login provider, provider key and email and returns a list of OrganizationInfo.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Application.Services.Interfaces
{
    public interface IUserOrgsMappingService
    {
        Task<List<OrganizationInfo>> GetUserOrganizationsLocalAsync(string loginProvider,
            string providerKey, string email);

        Task<List<OrganizationInfo>> GetUserOrganizationsGlobalAsync(string loginProvider,
            string providerKey, string email);

        Task<List<OrganizationInfo>> GetUserOrganizationsGlobalUseCacheAsync(string loginProvider,
            string providerKey, string email);
    }
}
