/*
 * Declares the contract for managing DirectoryConnection entities: create, update, listing by
 * partition id, lookup by connection id and delete, plus discovery of the connection types on
 * offer and of the ConfigurationEntry list tied to one identifier.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.Platform.Configuration.Abstractions;

namespace UiPath.IdentityServer.Application.Services.Interfaces
{
    public interface IDirectoryConnectionService
    {
        Task<DirectoryConnection> CreateConnectionAsync(DirectoryConnection connection);

        /// <summary>
        /// Receives the stored connection alongside its replacement rather than a single edited
        /// entity.
        /// </summary>
        Task<DirectoryConnection> UpdateConnectionAsync(DirectoryConnection oldConnection, DirectoryConnection newConnection);

        Task<IEnumerable<DirectoryConnection>> GetConnectionsAsync(int partitionId);

        Task<DirectoryConnection> GetConnectionAsync(long connectionId);

        Task<bool> DeleteConnectionAsync(DirectoryConnection connection);

        IEnumerable<string> GetAvailableDirectoryConnectionTypes();
        IEnumerable<ConfigurationEntry> GetDirectoryConnectionConfiguration(string identifier);
    }
}
