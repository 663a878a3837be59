/*
 * Creates, finds and removes robot properties records, each tied to one client secret, a robot
 * user key and a partition. CreateAsync checks the input against the partition service and app
 * settings. It then reuses a record when the client already holds the same secret value for the
 * same robot user key and partition; otherwise it adds the secret through the client service and
 * saves a new record. DeleteAsync gathers the secrets linked to the given robot user keys and
 * passes those with matching values to the client service for removal. Both GetAsync overloads
 * read one record or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IdentityServer4.EntityFramework.DbContexts;
using IdentityServer4.EntityFramework.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.IdentityServer.Application.ExtensionMethods;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Application.Services
{
    public class RobotPropertiesService : IRobotPropertiesService
    {
        private readonly IdentityServerConfigurationDbContext _dbContext;
        private readonly IClientService _clientService;
        private readonly IPartitionService _partitionService;
        private readonly AppSettings _appSettings;
        private readonly ILogger<RobotPropertiesService> _logger;

        public RobotPropertiesService(
            IdentityServerConfigurationDbContext dbContext,
            IClientService clientService,
            IPartitionService partitionService,
            IOptions<AppSettings> appSettings,
            ILogger<RobotPropertiesService> logger)
        {
            _dbContext = dbContext;
            _clientService = clientService;
            _partitionService = partitionService;
            _appSettings = appSettings.Value;
            _logger = logger;
        }

        public async Task<RobotProperties> CreateAsync(string clientId, RobotProperties robotProperties)
        {
            await ValidateArgumentsAsync(robotProperties);
            // The commit happens only on the insert path at the end, so the early returns below
            // leave the method without committing.
            await using var bddTransaction = await _dbContext.Database.BeginTransactionAsync();
            RobotProperties result;
            // The id is normalized here, so both the lookup and the later AddClientSecretAsync
            // call use the same normalized form.
            clientId = clientId.ToLowerNameInvariant();
            var client = await _dbContext.Clients.FirstOrDefaultAsync(client => client.ClientId == clientId,
                CancellationTokenProvider.Current);
            if (client is null)
            {
                _logger.LogWarning("Found no client with client id: {clientId}", clientId);
                return null;
            }

            // Matches on the client's database key and the raw secret value, so
            // robotProperties.ClientSecret must be set by the caller; validation does not check
            // it.
            var secret = await _dbContext.ClientSecrets.FirstOrDefaultAsync(c => 
                c.ClientId == client.Id && c.Value == robotProperties.ClientSecret.Value,
                CancellationTokenProvider.Current);

            if (secret != null)
            {
                // A record is reused only when secret, user key and partition all match; the same
                // secret with another partition falls through and adds the secret again.
                var robot = await _dbContext.RobotProperties.FirstOrDefaultAsync(r =>
                    r.ClientSecretId == secret.Id && r.RobotUserKey == robotProperties.RobotUserKey &&
                    r.PartitionId == robotProperties.PartitionId,
                    CancellationTokenProvider.Current);

                if (robot != null)
                {
                    _logger.LogDebug("Found robot properties with id: {clientSecretId}", robot.ClientSecretId);
                    result = robot;
                    return result;
                }
            }

            _logger.LogInformation("Adding client secret to clientId: {clientId}", clientId);
            secret = await _clientService.AddClientSecretAsync(clientId, robotProperties.ClientSecret);
            // A secret returned without its Client loaded makes the method return null instead of
            // saving.
            if (secret.Client == null)
            {
                _logger.LogWarning("Client secret with id {clientSecretId} has no client loaded", secret.Id);
                return null;
            }

            // Links the new record to the key of the secret just added, before it is inserted.
            robotProperties.ClientSecretId = secret.Id;
            await _dbContext.RobotProperties.AddAsync(robotProperties, CancellationTokenProvider.Current);
            await _dbContext.SaveChangesAsync(CancellationTokenProvider.Current);
            await bddTransaction.CommitAsync();
            result = robotProperties;

            return result;
        }

        public async Task<bool> DeleteAsync(string clientId, IEnumerable<RobotProperties> robotProperties)
        {
            var userKeys = robotProperties.Select(r => r.RobotUserKey);

            // Joins records to their secrets and keeps the secrets whose robot user key is in the
            // input list.
            var secrets = await _dbContext.RobotProperties.Join(
                    _dbContext.ClientSecrets, robot => robot.ClientSecretId, secret => secret.Id,
                    (robot, secret) => new {robot, secret})
                .Where(h => userKeys.Contains(h.robot.RobotUserKey))
                .Select(h => h.secret).ToListAsync(CancellationTokenProvider.Current);

            // Used only as a set of secret values; two inputs with the same secret value make
            // ToDictionary throw.
            var secretValues = robotProperties.ToDictionary(r => r.ClientSecret.Value);

            // For example, input key A with value "x" keeps a secret linked to A only if its value
            // is "x"; a secret "y" on A is not deleted.
            var secretsToDelete = secrets.Where(secret => secretValues.ContainsKey(secret.Value)).ToList();

            _logger.LogInformation("Removing {count} secrets for clientId {clientId}", 
                secretsToDelete.Count, clientId);

            return await _clientService.DeleteClientSecretsAsync(clientId, secretsToDelete);
        }

        public async Task<RobotProperties> GetAsync(ClientSecret clientSecret)
        {
            // AsNoTracking means changes to the returned record are not saved by a later
            // SaveChangesAsync on this context.
            return await _dbContext.RobotProperties
                .AsNoTracking()
                .FirstOrDefaultAsync(properties => properties.ClientSecret.Id == clientSecret.Id,
                    CancellationTokenProvider.Current);
        }

        public async Task<RobotProperties> GetAsync(string clientSecretValue, string clientId)
        {
            // Matches on the secret value alone and returns the first hit, or null when none
            // match.
            var robotProperties = await _dbContext.RobotProperties
                .FirstOrDefaultAsync(r => r.ClientSecret.Value == clientSecretValue);

            return robotProperties;
        }

        /// <summary>
        /// Throws ArgumentNullException for null input or an empty user key, and ArgumentException
        /// for an unknown partition or one whose Type differs from UserMasterPartitionType.
        /// </summary>
        private async Task ValidateArgumentsAsync(RobotProperties robotProperties)
        {
            if (robotProperties is null)
            {
                throw new ArgumentNullException(nameof(robotProperties));
            }

            if (robotProperties.RobotUserKey == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(robotProperties.RobotUserKey));
            }

            var partition = await _partitionService.GetAsync(robotProperties.PartitionId);

            if (partition is null)
            {
                throw new ArgumentException("The partitionId is invalid.");
            }

            if (partition.Type != _appSettings.UserMasterPartitionType)
            {
                throw new ArgumentException("The partition type is invalid.");
            }
        }
    }
}
