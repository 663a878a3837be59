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
    }

    public class OrganizationUnitCacheItem
    {
        public long Id { get; set; }

        /// <summary>The folder's path from the root, e.g. "Finance/Invoices".</summary>
        public string FullyQualifiedName { get; set; }
    }
}
