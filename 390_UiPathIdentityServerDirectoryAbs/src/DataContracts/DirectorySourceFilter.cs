using System;

namespace UiPath.IdentityServer.Directory.Abstractions.DataContracts
{
    /// <summary>
    /// Which kinds of entity a search returns; both flags search users and groups.
    /// </summary>
    [Flags]
    public enum DirectorySourceFilter
    {
        None = 0,
        User = 1,
        Group = 2
    }

    public static class DirectorySourceFilterExtensions
    {
        /// <summary>
        /// The filter for an entity type of this version's search contract: none given searches
        /// both kinds.
        /// </summary>
        public static DirectorySourceFilter ToSourceFilter(this DirectoryEntityType? type) => type switch
        {
            DirectoryEntityType.User => DirectorySourceFilter.User,
            DirectoryEntityType.Group => DirectorySourceFilter.Group,
            _ => DirectorySourceFilter.User | DirectorySourceFilter.Group
        };
    }
}
