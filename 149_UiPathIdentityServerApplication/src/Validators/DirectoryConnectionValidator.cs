/*
 * Checks a directory connection before it is created or updated, and throws on the first problem
 * found. Creation needs an existing partition and a registered adapter for the connection type; an
 * update checks only the adapter. In both cases the adapter returned by the manager validates the
 * connection's own configuration.
 */
using System;
using System.Threading.Tasks;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.Application.Managers.Interfaces;
using UiPath.IdentityServer.Application.Validators.Interfaces;

namespace UiPath.IdentityServer.Application.Validators
{
    public class DirectoryConnectionValidator : IDirectoryConnectionValidator
    {
        private readonly IPartitionService _partitionService;
        private readonly IDirectoryAdapterManager _directoryAdapterManager;

        public DirectoryConnectionValidator(IPartitionService partitionService, IDirectoryAdapterManager directoryAdapterManager)
        {
            _partitionService = partitionService;
            _directoryAdapterManager = directoryAdapterManager;
        }

        public async Task ValidateCreateAsync(DirectoryConnection connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException(nameof(connection));
            }

            // Runs before the adapter lookup, so a missing partition is reported even when the
            // type is also unknown.
            var partition = await _partitionService.GetAsync(connection.PartitionId);
            if (partition == null)
            {
                throw new ArgumentException("Cannot find the specified partition.");
            }

            if (!_directoryAdapterManager.TryGetDirectoryAdapter(connection.Type, out var adapterConfiguration))
            {
                throw new ArgumentException($"No adapter of type {connection.Type} was found.");
            }

            // Any exception from the adapter's own check reaches the caller as it is, since
            // nothing here catches it.
            await adapterConfiguration.ValidateConfigurationAsync(connection.Configuration);
        }

        /// <summary>
        /// Unlike creation, this does not look up the partition, so an update is never rejected for
        /// a missing partition.
        /// </summary>
        public async Task ValidateUpdateAsync(DirectoryConnection connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException(nameof(connection));
            }

            if (!_directoryAdapterManager.TryGetDirectoryAdapter(connection.Type, out var adapterConfiguration))
            {
                throw new ArgumentException($"No adapter of type {connection.Type} was found.");
            }

            await adapterConfiguration.ValidateConfigurationAsync(connection.Configuration);
        }
    }
}
