using Abp.Domain.Entities;

namespace UiPath.Orchestrator.Core.Extensions
{
    public static class EntityStateExtensions
    {
        /// <summary>
        /// True for an entity not stored yet (its key is still the default one).
        /// </summary>
        public static bool IsNew<TKey>(this Entity<TKey> entity) => entity.IsTransient();
    }
}
