using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Core.Services.OrganizationUnits
{
    /// <summary>
    /// Folders by id, kept by the host over the folders of the data layer.
    /// </summary>
    public interface IOrganizationUnitCache
    {
        Task<IEnumerable<OrganizationUnitCacheItem>> GetAsync(IEnumerable<long> organizationUnitIds);

        Task<OrganizationUnitCacheItem> GetAsync(long organizationUnitId);

        /// <summary>
        /// The folder of the given tenant; null when it has none by that id.
        /// </summary>
        Task<OrganizationUnitCacheItem> GetAsync(long organizationUnitId, int tenantId);
    }

    public class OrganizationUnitCacheItem
    {
        public long Id { get; set; }

        /// <summary>The folder's key (its system bucket is named by it).</summary>
        public Guid Key { get; set; }

        /// <summary>The folder's path from the root, e.g. "Finance/Invoices".</summary>
        public string FullyQualifiedName { get; set; }

        /// <summary>The owner of a personal workspace; null for other folders.</summary>
        public long? OwnerId { get; set; }

        /// <summary>The folder's package feed and its kind: its own, else its tenant's processes feed.</summary>
        public Guid FeedId { get; set; }

        public UiPath.Orchestrator.Packages.Feeds.FeedType? FeedType { get; set; }
    }
}
