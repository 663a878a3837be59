/*
 * Stores and reads IdentityServer API resource entities through the configuration database
 * context. Names are normalized with ToLowerNameInvariant before each write and each
 * lookup-by-name in DeleteAsync. Every write saves immediately, passing the ambient token from
 * CancellationTokenProvider. UpdateAsync reuses GetAsync to load the tracked entity with its
 * claims, copies the incoming values onto it and then saves.
 */
using System.Linq;
using System.Threading.Tasks;
using IdentityServer4.EntityFramework.Entities;
using Microsoft.EntityFrameworkCore;
using UiPath.IdentityServer.Application.ExtensionMethods;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Infrastructure.Data;

namespace UiPath.IdentityServer.Application.Services
{
    public class ApiResourceService : IApiResourceService
    {
        private readonly IdentityServerConfigurationDbContext _dbContext;

        public ApiResourceService(IdentityServerConfigurationDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public async Task<ApiResource> CreateAsync(ApiResource apiResource)
        {
            apiResource.Name = apiResource.Name.ToLowerNameInvariant();

            await _dbContext.ApiResources.AddAsync(apiResource, CancellationTokenProvider.Current);
            await _dbContext.SaveChangesAsync(CancellationTokenProvider.Current);

            return apiResource;
        }

        public async Task<System.Collections.Generic.IEnumerable<ApiResource>> GetAllAsync()
        {
            // AsTracking keeps the returned entities attached to this context, so later edits to
            // them are persisted by the next SaveChangesAsync on the same context.
            return await _dbContext.ApiResources.AsTracking().Include(resource => resource.UserClaims).ToListAsync(CancellationTokenProvider.Current);
        }

        public async Task<ApiResource> GetAsync(string apiResourceName)
        {
            apiResourceName = apiResourceName.ToLowerInvariant();
            // Returns null when no resource matches. UserClaims are loaded so that UpdateAsync can
            // replace them on the tracked entity.
            return await _dbContext.ApiResources
                .Include(resource => resource.UserClaims)
                .FirstOrDefaultAsync(resource => resource.Name == apiResourceName, CancellationTokenProvider.Current);
        }

        public async Task<bool> DeleteAsync(string apiResourceName)
        {
            apiResourceName = apiResourceName.ToLowerNameInvariant();
            var existingResource = await _dbContext.ApiResources
                           .FirstOrDefaultAsync(resource => resource.Name == apiResourceName, CancellationTokenProvider.Current);

            if (existingResource == null)
            {
                return false;
            }

            _dbContext.ApiResources.Remove(existingResource);
            // True only when at least one entry was written; an unknown name returns false without
            // saving.
            return await _dbContext.SaveChangesAsync(CancellationTokenProvider.Current) != 0;
        }

        public async Task<ApiResource> UpdateAsync(string apiResourceName, ApiResource apiResource)
        {
            var dbApiResource = await GetAsync(apiResourceName);
            if (dbApiResource != null)
            {
                apiResource.Name = apiResource.Name.ToLowerNameInvariant();
                // Copying the stored Id means SetValues leaves the key unchanged, since EF Core
                // rejects key changes on a tracked entity.
                apiResource.Id = dbApiResource.Id;
                apiResource.Updated = System.DateTime.UtcNow;
                // SetValues copies scalar properties only, so the claims collection has to be
                // assigned separately below.
                _dbContext.Entry(dbApiResource).CurrentValues.SetValues(apiResource);

                dbApiResource.UserClaims = apiResource.UserClaims;

                await _dbContext.SaveChangesAsync(CancellationTokenProvider.Current);
            }

            // Null when the name is not found, and nothing is saved in that case.
            return dbApiResource;
        }
    }
}
