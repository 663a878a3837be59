/*
 * Implements a directory adapter that answers every lookup with empty or default results. Searches
 * and membership queries return empty sequences, resolution returns a new blank group or user
 * chosen by the requested type, and configuration is accepted without being read. The adapter
 * identifier is the executing assembly's name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UiPath.IdentityServer.Directory.Abstractions.DataContracts;
using UiPath.IdentityServer.Directory.Abstractions.Interfaces;
using UiPath.Platform.Configuration.Abstractions;

namespace UiPath.IdentityServer.Samples.BlankDirectoryAdapter
{
    /// <summary>
    /// A template <see cref="IDirectoryAdapter"/> implementation.
    /// </summary>
    public class BlankDirectoryAdapter : IDirectoryAdapterConfiguration, IDirectoryAdapter
    {
        /// <summary>
        /// Computed once per type; renaming the assembly changes the identifier reported by
        /// GetAdapterInfo.
        /// </summary>
        private static readonly string _id = Assembly.GetExecutingAssembly().GetName().Name;

        #region IDirectoryAdapter

        public Task<IEnumerable<DirectoryEntityInfo>> SearchAsync(string term, DirectoryEntityType? type, int pageSize) =>
            Task.FromResult(Enumerable.Empty<DirectoryEntityInfo>());

        /// <summary>
        /// Any type other than Group yields an empty DirectoryUser, and entityId is ignored.
        /// </summary>
        public Task<DirectoryEntity> ResolveAsync(string entityId, DirectoryEntityType type) =>
            Task.FromResult(type == DirectoryEntityType.Group ? new DirectoryGroup() as DirectoryEntity : new DirectoryUser());

        /// <summary>
        /// Same as ResolveAsync: entityName is ignored and only type decides the result.
        /// </summary>
        public Task<DirectoryEntity> ResolveByNameAsync(string entityName, DirectoryEntityType type) =>
            Task.FromResult(type == DirectoryEntityType.Group ? new DirectoryGroup() as DirectoryEntity : new DirectoryUser());

        public DirectoryAdapterInfo GetAdapterInfo() => new DirectoryAdapterInfo
        {
            Identifier = _id
        };

        /// <summary>
        /// Both inputs are ignored, so no user belongs to any group.
        /// </summary>
        public Task<IEnumerable<string>> GetGroupIdsMembershipAsync(string userId, string[] groupIds) =>
            Task.FromResult(Enumerable.Empty<string>());

        public Task<IEnumerable<DirectoryGroup>> GetGroupMembershipAsync(string userId, string[] groupIds) =>
            Task.FromResult(Enumerable.Empty<DirectoryGroup>());

        #endregion

        #region IDirectoryAdapterConfiguration

        /// <summary>
        /// Accepts any string, null or empty included, without parsing it.
        /// </summary>
        public Task<bool> ValidateConfigurationAsync(string adapterConfiguration) => Task.FromResult(true);

        public Task InitializeAsync(string adapterConfiguration) => Task.CompletedTask;

        public IEnumerable<ConfigurationEntry> GetConfiguration() => Enumerable.Empty<ConfigurationEntry>();

        #endregion
    }
}
