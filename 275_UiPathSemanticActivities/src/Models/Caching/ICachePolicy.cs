using System.Collections.Generic;

namespace UiPath.Semantic.Activities.Models.Caching
{
    /// <summary>
    /// It represents the algorithm used to remove cache entries.
    /// </summary>
    internal interface ICachePolicy<TKey>
    {
        /// <summary>
        /// It notifies the cache that a new entry was added
        /// </summary>
        void ItemAdded(TKey key);

        /// <summary>
        /// It notifies the cache that an entry was updated
        /// </summary>
        void ItemUpdated(TKey key);

        /// <summary>
        /// It notifies the cache that an entry was accessed
        /// </summary>
        void ItemAccessed(TKey key);

        /// <summary>
        /// Returns the list of entries to remove from cache
        /// </summary>
        IReadOnlyCollection<TKey> RemoveExpired();
    }
}
