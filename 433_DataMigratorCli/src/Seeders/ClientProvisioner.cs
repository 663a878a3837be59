/*
 * Provisions identity clients from a JSON array: the input is deserialized into Client objects,
 * each one is adjusted and validated, their secrets are hashed, and then all of them are seeded
 * inside one resilient ReadCommitted transaction. Validation covers the whole payload before any
 * database context is opened, so one bad client stops the run before anything is written. The
 * deserialized list is kept in a field and shared by the validation, hashing and seeding loops,
 * which must run in that order. Whether token lifetimes are overridden is fixed by the options
 * given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using DataMigrator.Cli.Options;
using DataMigrator.Cli.SeedingData;
using Duende.IdentityServer.Extensions;
using Duende.IdentityServer.Models;
using Newtonsoft.Json;
using Serilog;
using UiPath.IdentityServer.Infrastructure.Data;

namespace DataMigrator.Cli.Seeders
{
    internal class ClientProvisioner
    {
        /// <summary>
        /// Factories rather than contexts, so each provisioning run creates and disposes its own
        /// contexts.
        /// </summary>
        private readonly Func<ApplicationDbContext> _appDbContextFactory;
        private readonly Func<IdentityServerConfigurationDbContext> _configurationContextFactory;
        private readonly ILogger _logger;
        /// <summary>
        /// Set by InitializeFromJson and read by every later loop in ProvisionClientsAsync; it
        /// stays null until then.
        /// </summary>
        private IEnumerable<Client> _payload;
        private bool _restrictTokenLifetimes;

        public ClientProvisioner(Func<ApplicationDbContext> appDbContextFactory,
                               Func<IdentityServerConfigurationDbContext> configurationContextFactory, ClientProvisionOptions options, ILogger logger)
        {
            _appDbContextFactory = appDbContextFactory;
            _configurationContextFactory = configurationContextFactory;
            _logger = logger;
            _logger.Information("Client Seeder was initialized.");
            // Read once from the options; it decides whether UpdateSpecificClientsData overrides
            // lifetimes for every client.
            _restrictTokenLifetimes = options.RestrictTokenLifetimes;
        }

        /// <summary>
        /// Throws ArgumentException for blank input or at the first invalid client; database
        /// failures are logged and rethrown.
        /// </summary>
        public async Task ProvisionClientsAsync(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                throw new ArgumentException(nameof(input));
            }

            InitializeFromJson(input);

               _logger.Information("Validating client(s) ...");
                foreach (var client in _payload)
                {
                    // Adjustments run before validation, so the forced scopes and overridden
                    // lifetimes are what gets checked.
                    UpdateSpecificClientsData(client);
                    if (!TryValidateClient(client, out string error))
                    {
                        var message = $"Validation failed for Client {client.ClientId}: {error}";
                        _logger.Error(message);
                        throw new ArgumentException(message);
                    }
                }
                _logger.Information("Client(s) validation finished.");
            try
            {
                _logger.Information("Creating/Updating clients ...");
                using var appDbContext = _appDbContextFactory();
                using var configDbContext = _configurationContextFactory();

                // Read once from the application context and passed to every client's detail
                // seeding.
                var hostPartition = await SeederHelper.GetHostPartitionAsync(appDbContext);

                // Hashing happens once, outside the retried transaction, so a retry sees the same
                // hashed values.
                foreach (var client in _payload)
                {
                    HashSecrets(client);
                }

                // The whole payload is seeded inside this single transaction call at ReadCommitted
                // isolation.
                await configDbContext.ExecuteResilientTransactionAsync(async () =>
                {
                    foreach (var client in _payload)
                    {
                        await SeederHelper.SeedClientAsync(client, configDbContext, false, _logger);
                        // Saving after each step writes the client itself before its details are
                        // seeded within the same transaction.
                        await configDbContext.SaveChangesAsync();
                        await SeederHelper.SeedClientDetailAsync(client, configDbContext, true, hostPartition, _logger);
                        await configDbContext.SaveChangesAsync();
                    }
                    return true;
                }, IsolationLevel.ReadCommitted);
                _logger.Information("Finished creating/updating client(s).");
            }
            catch(Exception ex)
            {
                _logger.Error(ex, "Failed to create/update client(s).");
                throw;
            }
        }

        /// <summary>
        /// Checks run in order and stop at the first failure; error stays empty when the client
        /// passes.
        /// </summary>
        private bool TryValidateClient(Client client, out string error)
        {
            error = string.Empty;
            if (string.IsNullOrWhiteSpace(client.ClientId))
            {
                error = $"Invalid Client Id";
                return false;
            }
            if (string.IsNullOrWhiteSpace(client.ClientName))
            {
                error = $"Invalid Client Name";
                return false;
            }
            // Seven days is 604800 seconds; a lifetime of zero skips the check, so 3600 passes and
            // 700000 fails.
            var maxTokenLifetime = (int)TimeSpan.FromDays(7).TotalSeconds;
            if(client.AccessTokenLifetime !=0 && client.AccessTokenLifetime > maxTokenLifetime)
            {
                error = $"Invalid AccessTokenLifetime";
                return false;

            }
            if (client.IdentityTokenLifetime != 0 && client.IdentityTokenLifetime > maxTokenLifetime)
            {
                error = $"Invalid IdentityTokenLifetime";
                return false;

            }
            // Matched by ClientId ignoring case; whether a match exists decides which scope rule
            // applies below.
            var firstPartyClient = FirstPartyClients.AllClients.FirstOrDefault(x => x.ClientId.Equals(client.ClientId, StringComparison.OrdinalIgnoreCase));
            // A client with no scopes skips the scope checks entirely.
            if (client.AllowedScopes != null && client.AllowedScopes.Any())
            {
                var restrictedScopes = new List<string>();
                // A known first-party client may request only scopes from its own default list;
                // every other scope is collected as restricted.
                if (firstPartyClient != null)
                {
                    // A first-party client whose default list is empty can't be given any scopes
                    // at all.
                    if (firstPartyClient.AllowedScopes == null || !firstPartyClient.AllowedScopes.Any())
                    {
                        error = $"Invalid Client scopes for client '{client.ClientName}'";
                        return false;
                    }
                    foreach (var scope in client.AllowedScopes)
                    {
                        if (!firstPartyClient.AllowedScopes.Contains(scope))
                        {
                            restrictedScopes.Add(scope);
                        }
                    }
                }
                else
                {
                    // Any other client may use every scope except those on the restricted list.
                    foreach (var scope in client.AllowedScopes)
                    {
                        if (RestrictedScopes.Scopes.Contains(scope))
                        {
                            restrictedScopes.Add(scope);
                        }
                    }
                }
                if (restrictedScopes.Count > 0)
                {
                    error = $"Restricted Client scope(s) '{string.Join(',', restrictedScopes)}' not allowed for client '{client.ClientName}'";
                    return false;
                }
            }
            return true;
        }

        private void UpdateSpecificClientsData(Client client)
        {
            // The ReferenceTokenClient, in any letter case, always gets its default scopes in
            // place of whatever the input requested.
            if (string.Compare(client.ClientId, FirstPartyClients.ReferenceTokenClient.ClientId, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                _logger.Information("Overriding scopes for client ReferenceTokenClient");
                client.AllowedScopes = FirstPartyClients.ReferenceTokenClient.AllowedScopes;
            }
            if (_restrictTokenLifetimes)
            {
                SeederHelper.OverrideClientTokenLifetimes(client, _logger);
            }
        }

        private void InitializeFromJson(string input)
        {
            if (input == null)
            {
                throw new ArgumentNullException(nameof(input));
            }
            try
            {
                _logger.Information("Initializing client payload from Json input.");
                // Expects a JSON array of Client objects; only serialization errors are logged
                // here, and they are rethrown.
                _payload = JsonConvert.DeserializeObject<List<Client>>(input);
            }
            catch (JsonSerializationException ex)
            {
                _logger.Error(ex, "Failed to initialize client payload from Json input.");
                throw;
            }
        }
        private void HashSecrets(Client client)
        {
            // Secrets are left unchanged when the client doesn't require a secret or has none.
            if (!client.RequireClientSecret || client.ClientSecrets.IsNullOrEmpty()) return;
            _logger.Information("Updating hash of client secrets");
            foreach (var secret in client.ClientSecrets)
            {
                // Replaces each plain value in place with its SHA-256 hash before it is stored.
                secret.Value = secret.Value.Sha256();
            }
        }
    }
}
