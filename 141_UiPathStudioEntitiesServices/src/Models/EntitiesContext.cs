using System.Collections.Generic;
using UiPath.DataService.Core.Models;

namespace UiPath.Studio.Entities.Models
{
    /// <summary>
    /// The entities of the connected tenant's entity store, and where the store is.
    /// </summary>
    public interface IEntitiesContext
    {
        /// <summary>The store's entities; null when the store answered none.</summary>
        IReadOnlyList<Entity> Entities { get; }

        /// <summary>The store's address on the server.</summary>
        string StoreUrl { get; }
    }

    public class EntitiesContext : IEntitiesContext
    {
        /// <summary>True when the store is on the cloud service, not on a server of one's own.</summary>
        public bool IsCloudStoreUrl { get; set; }

        /// <summary>The store's answer as it came, kept to install the entities from.</summary>
        public string EntitiesJson { get; set; }

        public EntitiesContainer EntitiesContainer { get; set; }

        public IReadOnlyList<Entity> Entities => EntitiesContainer?.Entities;

        public string StoreUrl { get; set; }

        public string TenantName { get; set; }
    }
}
