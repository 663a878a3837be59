/*
 * Stores, reads, updates and deletes IdentityServer client configuration rows through the
 * configuration DbContext. Client ids go through a lowercasing helper before they are written or
 * compared, so lookups match the stored form. GetAllAsync detaches its eager-loaded results, while
 * GetAsync keeps its result tracked; UpdateAsync relies on that tracking to copy values onto the
 * loaded row and save it. The secret methods load the bare client row, stamp its Updated time and
 * save that stamp in the same SaveChangesAsync call as the secret change.
 */
using IdentityServer4.EntityFramework.Entities;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.IdentityServer.Application.ExtensionMethods;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Infrastructure.Data;

namespace UiPath.IdentityServer.Application.Services
{
    /// <inheritdoc />
    public class ClientService : IClientService
    {
        private readonly IdentityServerConfigurationDbContext _dbContext;

        /// <summary>
        ///     Constructor for <see cref="ClientService" />
        /// </summary>
        /// <param name="dbContext">
        ///     <see cref="IdentityServerConfigurationDbContext" />
        /// </param>
        public ClientService(IdentityServerConfigurationDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <inheritdoc />
        public async Task<Client> CreateAsync(Client client)
        {
            client.ClientId = client.ClientId.ToLowerNameInvariant();
            // Adding only marks the client for insertion; nothing reaches the database until
            // SaveChangesAsync on the next line, which also fills in the generated Id of the
            // returned client.
            await _dbContext.Clients.AddAsync(client, CancellationTokenProvider.Current);
            await _dbContext.SaveChangesAsync(CancellationTokenProvider.Current);
            return client;
        }

        /// <inheritdoc />
        public async Task<IEnumerable<Client>> GetAllAsync()
        {
            // AsNoTracking means edits to the returned clients are not written back by a later
            // SaveChangesAsync on this context.
            return await _dbContext.Clients
                .GetQueryableWithPropertiesEagerLoaded()
                .AsNoTracking()
                .ToListAsync(CancellationTokenProvider.Current);
        }

        /// <inheritdoc />
        public async Task<Client> GetAsync(string clientId)
        {
            clientId = clientId.ToLower();
            // The result stays tracked, so a caller such as UpdateAsync can change it and save it;
            // null comes back when no client has the lowercased id.
            return await _dbContext.Clients
                .GetQueryableWithPropertiesEagerLoaded()
                .FirstOrDefaultAsync(client => client.ClientId == clientId, CancellationTokenProvider.Current);
        }

        /// <inheritdoc />
        public async Task<bool> DeleteAsync(string clientId)
        {
            clientId = clientId.ToLowerNameInvariant();
            var c = await _dbContext.Clients.FirstOrDefaultAsync(dbClient => dbClient.ClientId == clientId,
                CancellationTokenProvider.Current);

            // An unknown id yields false without touching the database.
            if (c is null) return false;

            _dbContext.Clients.Remove(c);
            // True when the delete affected at least one row.
            return await _dbContext.SaveChangesAsync(CancellationTokenProvider.Current) != 0;
        }

        /// <inheritdoc />
        public async Task<bool> ClientContainsPropertyAsync(string clientId, string propertyKey)
        {
            clientId = clientId.ToLowerNameInvariant();
            // The client id is normalized, but propertyKey is compared exactly as given; true if
            // any property of that client has the key.
            return await _dbContext.ClientProperties
                .Include(c => c.Client)
                .Where(prop => prop.Client.ClientId == clientId && prop.Key == propertyKey)
                .AnyAsync(CancellationTokenProvider.Current);
        }

        /// <inheritdoc />
        public async Task<Client> UpdateAsync(string oldClientId, Client client)
        {
            // When the old id matches no client, nothing is saved and the null is returned to the
            // caller.
            var dbClient = await GetAsync(oldClientId.ToLowerNameInvariant());
            if (dbClient is not null)
            {
                client.ClientId = client.ClientId.ToLowerNameInvariant();

                /* It's important to modify just the database row meant to be updated. */
                // Copying the stored key over keeps SetValues from changing the primary key of the
                // tracked row.
                client.Id = dbClient.Id;
                // SetValues copies the matching scalar properties of the incoming client onto the
                // tracked row, so EF marks only the changed columns as modified; it does not copy
                // collection navigations, which is why they are assigned separately below.
                _dbContext.Entry(dbClient).CurrentValues.SetValues(client);
                // Set after SetValues so any Updated value carried by the incoming client is
                // overwritten with the current UTC time.
                dbClient.Updated = System.DateTime.UtcNow;

                // The related collections are replaced wholesale by the incoming client's lists,
                // because SetValues leaves navigations untouched.
                dbClient.RedirectUris = client.RedirectUris;
                dbClient.PostLogoutRedirectUris = client.PostLogoutRedirectUris;
                dbClient.AllowedCorsOrigins = client.AllowedCorsOrigins;
                dbClient.AllowedScopes = client.AllowedScopes;
                dbClient.ClientSecrets = client.ClientSecrets;
                dbClient.AllowedGrantTypes = client.AllowedGrantTypes;
                await _dbContext.SaveChangesAsync(CancellationTokenProvider.Current);
            }
            return dbClient;
        }

        /// <inheritdoc />
        public async Task<ClientSecret> AddClientSecretAsync(string clientId, ClientSecret clientSecret)
        {
            // If no client matches, the secret is returned as passed in and nothing is saved.
            var dbClient = await GetWithLazyLoadPropertiesAsync(clientId);
            if (dbClient is not null)
            {
                dbClient.Updated = System.DateTime.UtcNow;
                // Both the foreign key and the navigation point at the tracked client, so the new
                // secret is attached to that row.
                clientSecret.ClientId = dbClient.Id;
                clientSecret.Client = dbClient;
                await _dbContext.ClientSecrets.AddAsync(clientSecret);
                await _dbContext.SaveChangesAsync(CancellationTokenProvider.Current);
            }
            return clientSecret;
        }

        /// <inheritdoc />
        public async Task<bool> DeleteClientSecretsAsync(string clientId, IEnumerable<ClientSecret> clientSecrets)
        {
            var dbClient = await GetWithLazyLoadPropertiesAsync(clientId);
            if (dbClient is null)
            {
                return false;
            }
            dbClient.Updated = System.DateTime.UtcNow;
            _dbContext.ClientSecrets.RemoveRange(clientSecrets);
            // The Updated stamp and the removals are saved together, and the row count includes
            // the client row, so true means the save affected at least one row.
            return await _dbContext.SaveChangesAsync(CancellationTokenProvider.Current) > 0;
        }

        /// <summary>
        /// Same lookup as GetAsync but without the eager-loading extension, returning a tracked
        /// client where callers need only its Id and Updated column.
        /// </summary>
        private async Task<Client> GetWithLazyLoadPropertiesAsync(string clientId)
        {
            clientId = clientId.ToLowerNameInvariant();
            return await _dbContext.Clients
                .FirstOrDefaultAsync(client => client.ClientId == clientId,
                    CancellationTokenProvider.Current);
        }
    }
}
