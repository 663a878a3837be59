/*
 * Manages directory connection records for partitions. Their JSON configuration stays whole in the
 * database, while callers get entities whose secret fields the connection type's adapter has
 * redacted. Redaction rewrites the entity in place after each save, and GetConnectionAsync returns
 * a tracked entity, so a redacted value would be written back by the next SaveChangesAsync. Delete
 * and update guard against that by reading the configuration's original value from the change
 * tracker before saving; update also merges secrets from that stored value into the incoming
 * configuration. Deletion is a soft delete that sets IsDeleted and DeletionTime.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.IdentityServer.Application.Managers.Interfaces;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Application.Validators.Interfaces;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.Directory.Abstractions.Interfaces;
using UiPath.Platform.Configuration.Abstractions;
using UiPath.Platform.Configuration.Util;
using System;

namespace UiPath.IdentityServer.Application.Services
{
    /// <inheritdoc />
    public class DirectoryConnectionService : IDirectoryConnectionService
    {
        private readonly ApplicationDbContext _dbContext;
        private readonly IDirectoryAdapterManager _directoryAdapterManager;
        private readonly IDirectoryConnectionValidator _validator;
        private readonly ILogger<DirectoryConnectionService> _logger;

        /// <summary>
        ///     Default constructor for <see cref="DirectoryConnectionService" />
        /// </summary>
        /// <param name="dbContext">
        ///     <see cref="ApplicationDbContext" />
        /// </param>
        /// <param name="directoryAdapterManager">
        ///     <see cref="IDirectoryAdapterManager" />
        /// </param>
        /// <param name="validator">
        ///     <see cref="IDirectoryConnectionValidator" />
        /// </param>
        /// <param name="logger">
        ///     <see cref="ILogger{TCategoryName}" />
        /// </param>
        public DirectoryConnectionService(ApplicationDbContext dbContext, IDirectoryAdapterManager directoryAdapterManager, IDirectoryConnectionValidator validator, ILogger<DirectoryConnectionService> logger)
        {
            _dbContext = dbContext;
            _directoryAdapterManager = directoryAdapterManager;
            _validator = validator;
            _logger = logger;
        }

        /// <inheritdoc />
        public async Task<DirectoryConnection> CreateConnectionAsync(DirectoryConnection connection)
        {
            // Validation runs before the entity is added or saved.
            await _validator.ValidateCreateAsync(connection);
            connection.CreationTime = System.DateTime.UtcNow;
            await _dbContext.DirectoryConnections.AddAsync(connection);
            await _dbContext.SaveChangesAsync();
            // Redacted only after saving so the database keeps the full configuration; the
            // returned, still tracked entity holds the redacted form.
            RedactConnection(connection);
            return connection;
        }

        /// <inheritdoc />
        public async Task<bool> DeleteConnectionAsync(DirectoryConnection connection)
        {
            // Soft delete: the row stays in the table and is only flagged.
            connection.DeletionTime = System.DateTime.UtcNow;
            connection.IsDeleted = true;
            // The caller's connection may already be redacted in place; restoring the tracked
            // original value keeps this save from writing the redacted configuration.
            RestoreStoredConfiguration(connection);
            // True when the save changed at least one row.
            var deleted = await _dbContext.SaveChangesAsync(CancellationTokenProvider.Current) != 0;
            RedactConnection(connection);
            return deleted;
        }

        /// <inheritdoc />
        public async Task<IEnumerable<DirectoryConnection>> GetConnectionsAsync(int partitionId)
        {
            // No tracking here, so redacting each result cannot be saved back through this
            // context.
            var connections = await _dbContext.DirectoryConnections
                .AsNoTracking()
                .Where(c => c.PartitionId == partitionId)
                .ToListAsync(CancellationTokenProvider.Current);

            foreach (var c in connections)
            {
                RedactConnection(c);
            }

            return connections;
        }

        /// <inheritdoc />
        public async Task<DirectoryConnection> GetConnectionAsync(long connectionId)
        {
            var ct = CancellationTokenProvider.Current;
            // Tracked and redacted in place; a missing id gives null, which RedactConnection
            // ignores.
            var dbConnection = await _dbContext.DirectoryConnections
                .FirstOrDefaultAsync(c => c.Id == connectionId, ct);
            RedactConnection(dbConnection);
            return dbConnection;
        }

        /// <inheritdoc />
        public async Task<DirectoryConnection> UpdateConnectionAsync(DirectoryConnection oldConnection, DirectoryConnection newConnection)
        {
            // Copying the type means updates cannot change a connection's type, and validation and
            // the adapter lookup both see the stored type.
            newConnection.Type = oldConnection.Type;
            await _validator.ValidateUpdateAsync(newConnection);
            UpdateConnection(oldConnection, newConnection);
            await _dbContext.SaveChangesAsync(CancellationTokenProvider.Current);
            // oldConnection is the tracked entity, so it is returned redacted after its merged
            // configuration has been saved.
            RedactConnection(oldConnection);
            return oldConnection;
        }

        /// <inheritdoc />
        public IEnumerable<string> GetAvailableDirectoryConnectionTypes()
        {
            return _directoryAdapterManager.GetAvailableDirectoryAdapters();
        }

        /// <inheritdoc />
        public IEnumerable<ConfigurationEntry> GetDirectoryConnectionConfiguration(string identifier)
        {
            return _directoryAdapterManager.GetDirectoryAdapterConfiguration(identifier);
        }

        /// <summary>
        /// Only a tracked entry has an original value to restore; a detached connection is left as
        /// it is.
        /// </summary>
        private void RestoreStoredConfiguration(DirectoryConnection connection)
        {
            var entry = _dbContext.Entry(connection);
            if (entry.State != EntityState.Detached)
            {
                connection.Configuration = entry.Property(c => c.Configuration).OriginalValue;
            }
        }

        private void UpdateConnection(DirectoryConnection oldConnection, DirectoryConnection newConnection)
        {
            UpdateConnectionConfiguration(oldConnection, newConnection);
            oldConnection.LastModificationTime = System.DateTime.UtcNow;
        }
        
        private void UpdateConnectionConfiguration(DirectoryConnection oldConnection, DirectoryConnection newConnection)
        {
            // The adapter is chosen by the stored type; the message's newConnection.Type equals it
            // because UpdateConnectionAsync copies the type over first.
            if(!_directoryAdapterManager.TryGetDirectoryAdapter(oldConnection.Type, out var directoryAdapter))
            {
                throw new System.ArgumentException("DirectoryAdapter of type " + newConnection.Type + " not found.");
            }

            // When either side has no configuration there is nothing to merge, and the new value
            // simply replaces the old one, including with null or empty.
            if(string.IsNullOrEmpty(newConnection.Configuration) || string.IsNullOrEmpty(oldConnection.Configuration))
            {
                oldConnection.Configuration = newConnection.Configuration;
                return;
            }

            var configEntries = directoryAdapter.GetConfiguration();
            var mergedJson = JObject.Parse(newConnection.Configuration);
            // GetConnectionAsync redacts the tracked entity in place, so the secrets are merged from
            // the stored configuration, not from the redacted one.
            var oldJson = JObject.Parse(_dbContext.Entry(oldConnection).Property(c => c.Configuration).OriginalValue);

            if(mergedJson != null && oldJson != null)
            {
                // mergedJson is serialized after MergeSecrets, so any changes it makes to that
                // object become the stored configuration.
                ConfigurationUtil.MergeSecrets(configEntries, mergedJson, oldJson);
                oldConnection.Configuration = JsonConvert.SerializeObject(mergedJson);
            }
            else
            {
                oldConnection.Configuration = newConnection.Configuration;
            }
        }

        /// <summary>
        /// Rewrites the entity's Configuration in place with ConfigurationUtil.RedactSecrets
        /// applied using its type's adapter entries; a null connection, an empty configuration or a
        /// type with no adapter leaves it untouched.
        /// </summary>
        private void RedactConnection(DirectoryConnection connection)
        {
            if(connection == null || string.IsNullOrEmpty(connection.Configuration) || !_directoryAdapterManager.TryGetDirectoryAdapter(connection.Type, out var directoryAdapter))
            {
                return;
            }

            // JObject.Parse throws on text that is not a JSON object, so a malformed stored
            // configuration makes the read that redacts it fail.
            var json = JObject.Parse(connection.Configuration);

            if(json == null)
            {
                return;
            }

            ConfigurationUtil.RedactSecrets(directoryAdapter.GetConfiguration(), json);
            connection.Configuration = JsonConvert.SerializeObject(json);
        }
    }
}
