// Stand-in for the stores of IdentityServer4.EntityFramework.Storage 3.0.0 that map through its
// entity mappers (see EntityMappers.cs): clients, resources and persisted grants read from and
// written to the package's own contexts, mapped with the stand-in's mappers.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IdentityServer4.EntityFramework.Entities;
using IdentityServer4.EntityFramework.Interfaces;
using IdentityServer4.Stores;
using Microsoft.EntityFrameworkCore;
using Models = IdentityServer4.Models;

namespace IdentityServer4.EntityFramework.StandIn
{
    public class ClientStore : IClientStore
    {
        private readonly IConfigurationDbContext _context;

        public ClientStore(IConfigurationDbContext context) => _context = context;

        public async Task<Models.Client> FindClientByIdAsync(string clientId)
        {
            var client = await _context.Clients
                .Include(x => x.AllowedGrantTypes).Include(x => x.RedirectUris).Include(x => x.PostLogoutRedirectUris)
                .Include(x => x.AllowedScopes).Include(x => x.ClientSecrets).Include(x => x.Claims)
                .Include(x => x.IdentityProviderRestrictions).Include(x => x.AllowedCorsOrigins).Include(x => x.Properties)
                .AsNoTracking()
                .FirstOrDefaultAsync(x => x.ClientId == clientId);
            return client?.ToModel();
        }
    }

    public class ResourceStore : IResourceStore
    {
        private readonly IConfigurationDbContext _context;

        public ResourceStore(IConfigurationDbContext context) => _context = context;

        private IQueryable<IdentityResource> IdentityResources =>
            _context.IdentityResources.Include(x => x.UserClaims).Include(x => x.Properties).AsNoTracking();

        private IQueryable<ApiResource> ApiResources =>
            _context.ApiResources.Include(x => x.Secrets).Include(x => x.Scopes).ThenInclude(s => s.UserClaims)
                .Include(x => x.UserClaims).Include(x => x.Properties).AsNoTracking();

        public async Task<IEnumerable<Models.IdentityResource>> FindIdentityResourcesByScopeAsync(IEnumerable<string> scopeNames)
        {
            var names = scopeNames.ToArray();
            return (await IdentityResources.Where(x => names.Contains(x.Name)).ToArrayAsync()).Select(x => x.ToModel()).ToArray();
        }

        public async Task<IEnumerable<Models.ApiResource>> FindApiResourcesByScopeAsync(IEnumerable<string> scopeNames)
        {
            var names = scopeNames.ToArray();
            return (await ApiResources.Where(x => x.Scopes.Any(s => names.Contains(s.Name))).ToArrayAsync()).Select(x => x.ToModel()).ToArray();
        }

        public async Task<Models.ApiResource> FindApiResourceAsync(string name) =>
            (await ApiResources.FirstOrDefaultAsync(x => x.Name == name))?.ToModel();

        public async Task<Models.Resources> GetAllResourcesAsync() =>
            new Models.Resources(
                (await IdentityResources.ToArrayAsync()).Select(x => x.ToModel()),
                (await ApiResources.ToArrayAsync()).Select(x => x.ToModel()));
    }

    public class PersistedGrantStore : IPersistedGrantStore
    {
        private readonly IPersistedGrantDbContext _context;

        public PersistedGrantStore(IPersistedGrantDbContext context) => _context = context;

        public async Task StoreAsync(Models.PersistedGrant grant)
        {
            var existing = await _context.PersistedGrants.FirstOrDefaultAsync(x => x.Key == grant.Key);
            if (existing == null)
            {
                _context.PersistedGrants.Add(grant.ToEntity());
            }
            else
            {
                grant.UpdateEntity(existing);
            }

            await _context.SaveChangesAsync();
        }

        public async Task<Models.PersistedGrant> GetAsync(string key) =>
            (await _context.PersistedGrants.AsNoTracking().FirstOrDefaultAsync(x => x.Key == key))?.ToModel();

        public async Task<IEnumerable<Models.PersistedGrant>> GetAllAsync(string subjectId) =>
            (await _context.PersistedGrants.Where(x => x.SubjectId == subjectId).AsNoTracking().ToArrayAsync()).Select(x => x.ToModel()).ToArray();

        public Task RemoveAsync(string key) => RemoveAsync(_context.PersistedGrants.Where(x => x.Key == key));

        public Task RemoveAllAsync(string subjectId, string clientId) =>
            RemoveAsync(_context.PersistedGrants.Where(x => x.SubjectId == subjectId && x.ClientId == clientId));

        public Task RemoveAllAsync(string subjectId, string clientId, string type) =>
            RemoveAsync(_context.PersistedGrants.Where(x => x.SubjectId == subjectId && x.ClientId == clientId && x.Type == type));

        private async Task RemoveAsync(IQueryable<PersistedGrant> grants)
        {
            _context.PersistedGrants.RemoveRange(await grants.ToArrayAsync());
            await _context.SaveChangesAsync();
        }
    }
}
