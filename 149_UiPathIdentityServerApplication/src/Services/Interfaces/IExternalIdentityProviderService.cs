/*
 * Declares the contract for ExternalIdentityProvider entities: listing by partition global id,
 * listing those usable for a given Partition, listing the host partition's active ones, lookup by
 * numeric id or by authentication scheme name, and create, update, delete and exclusivity changes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Application.Services.Interfaces
{
    public interface IExternalIdentityProviderService
    {
        Task<IEnumerable<ExternalIdentityProvider>> GetAllAsync(Guid partitionGlobalId);

        Task<IEnumerable<ExternalIdentityProvider>> GetAllUsableProvidersAsync(Partition partition);

        Task<IEnumerable<ExternalIdentityProvider>> GetHostPartitionActiveExternalIdentityProvidersAsync();

        Task<ExternalIdentityProvider> GetAsync(int providerId);

        Task<ExternalIdentityProvider> GetFirstActiveOrDefaultAsync(string authenticationScheme);

        Task<ExternalIdentityProvider> CreateAsync(ExternalIdentityProvider idp);

        Task<ExternalIdentityProvider> UpdateAsync(ExternalIdentityProvider idp);

        Task<bool> DeleteAsync(ExternalIdentityProvider idp);

        /// <summary>
        /// Returns only a Task, so callers get no updated entity back from this call.
        /// </summary>
        Task SetIsExclusiveAsync(ExternalIdentityProvider idp);
    }
}
