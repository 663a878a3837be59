/*
 * Declares create, read, update and delete operations over IdentityServer4 Entity Framework
 * IdentityResource entities, addressed by resource name.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using IdentityServer4.EntityFramework.Entities;

namespace UiPath.IdentityServer.Application.Services.Interfaces
{
    public interface IIdentityResourceService
    {
        Task<IdentityResource> GetAsync(string identityResourceName);

        Task<IEnumerable<IdentityResource>> GetAllAsync();

        Task<bool> DeleteAsync(string identityResourceName);

        Task<IdentityResource> CreateAsync(IdentityResource identityResource);

        /// <summary>
        /// The old name is passed apart from the entity, since lookups and deletes in this contract
        /// go by name.
        /// </summary>
        Task<IdentityResource> UpdateAsync(string identityResourceOldName, IdentityResource identityResource);
    }
}
