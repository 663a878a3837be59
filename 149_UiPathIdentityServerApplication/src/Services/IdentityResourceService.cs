/*
 * Stores and looks up identity resources through the configuration database context. Names are
 * normalized with ToLowerNameInvariant on create, lookup and delete, so matches do not depend on
 * the caller's casing. Writes are saved immediately with SaveChangesAsync. Update reuses the
 * tracked entity returned by the name lookup and copies the incoming values onto it, so both steps
 * must use the same context.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using UiPath.IdentityServer.Application.ExtensionMethods;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Common;
using UiPath.IdentityServer.Infrastructure.Data;
using IdResource = IdentityServer4.EntityFramework.Entities.IdentityResource;

namespace UiPath.IdentityServer.Application.Services
{
    public class IdentityResourceService : IIdentityResourceService
    {
        private readonly IdentityServerConfigurationDbContext _dbContext;

        public IdentityResourceService(IdentityServerConfigurationDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public async Task<IdResource> CreateAsync(IdResource identityResource)
        {
            // The passed instance is normalized, added and returned, so the caller sees the same
            // object that was saved.
            identityResource.Name = identityResource.Name.ToLowerNameInvariant();
            await _dbContext.IdentityResources.AddAsync(identityResource, CancellationTokenProvider.Current);
            await _dbContext.SaveChangesAsync(CancellationTokenProvider.Current);

            return identityResource;
        }

        public async Task<IEnumerable<IdResource>> GetAllAsync()
        {
            // Read-only listing: entities are not tracked, and user claims are loaded with each
            // resource.
            var results = await _dbContext.IdentityResources
                .AsNoTracking()
                .Include(resource => resource.UserClaims)
                .ToListAsync(CancellationTokenProvider.Current);

            return results;
        }

        public async Task<IdResource> GetAsync(string identityResourceName)
        {
            identityResourceName = identityResourceName.ToLowerNameInvariant();

            // Unlike GetAllAsync, this query is tracked, which lets UpdateAsync change the
            // returned entity and save it.
            var result = await _dbContext.IdentityResources
                .Include(resource => resource.UserClaims)
                .FirstOrDefaultAsync(resource => resource.Name == identityResourceName, CancellationTokenProvider.Current);

            return result;
        }

        public async Task<bool> DeleteAsync(string identityResourceName)
        {
            identityResourceName = identityResourceName.ToLowerNameInvariant();

            var identityResource = await _dbContext.IdentityResources.FirstOrDefaultAsync(resource => resource.Name == identityResourceName, CancellationTokenProvider.Current);
            // A missing name yields false without any save.
            if (identityResource == null)
            {
                return false;
            }

            _dbContext.IdentityResources.Remove(identityResource);

            var rows = await _dbContext.SaveChangesAsync(CancellationTokenProvider.Current);

            // True only when the save reported at least one affected row.
            return rows > 0;
        }

        public async Task<IdResource> UpdateAsync(string identityResourceOldName, IdResource identityResource)
        {
            var dbIdentityResource = await GetAsync(identityResourceOldName.ToLowerNameInvariant());

            identityResource.Name = identityResource.Name.ToLower();

            if (dbIdentityResource != null)
            {
                // Copying the stored Id keeps SetValues from changing the key of the tracked
                // entity.
                identityResource.Id = dbIdentityResource.Id;

                _dbContext.Entry(dbIdentityResource).CurrentValues.SetValues(identityResource);
                // Set after SetValues so the incoming Updated value is overwritten; claims are
                // assigned separately because SetValues copies scalar properties only.
                dbIdentityResource.Updated = DateTime.UtcNow;
                dbIdentityResource.UserClaims = identityResource.UserClaims;

                await _dbContext.SaveChangesAsync(CancellationTokenProvider.Current);
            }

            // Null when no resource had the old name, and nothing is saved in that case.
            return dbIdentityResource;
        }
    }
}
