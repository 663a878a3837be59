/*
 * Reconciles a tracked entity collection with an incoming one. BuildItemsState splits the incoming
 * entities into new ones and existing ones keyed by Id, and Update applies that split to the
 * current collection.
 */
using Abp.Domain.Entities;
using System.Collections.Generic;
using System.Linq;
using UiPath.Orchestrator.Core.Extensions;

namespace UiPath.Orchestrator.TestAutomation.DataAccess.Utils
{
    public static class EntityCollectionExtension
    {
        public static (Dictionary<long, TEntity> modified, IList<TEntity> added) BuildItemsState<TEntity>(this ICollection<TEntity> entities)
            where TEntity : Entity<long>
        {
            var modified = new Dictionary<long, TEntity>();
            var added = new List<TEntity>();

            foreach (var oldEntity in entities)
            {
                if (oldEntity.IsNew())
                {
                    added.Add(oldEntity);
                }
                else
                {
                    // Two entities with the same Id make Dictionary.Add throw.
                    modified.Add(oldEntity.Id, oldEntity);
                }
            }

            return (modified, added);
        }

        public static (ICollection<TEntity> updated, IList<TEntity> removed) Update<TEntity>(
            this ICollection<TEntity> entities,
            IList<TEntity> added,
            Dictionary<long, TEntity> modified,
            System.Action<TEntity, TEntity> handleModify,
            System.Action<TEntity> handleNew)
            where TEntity : Entity<long>
        {
            // Copying to an array lets entities be removed from the live collection inside the
            // loop without breaking iteration.
            var sorted = entities.ToArray();
            var removed = new List<TEntity>();
            for (int i = sorted.Length - 1; i >= 0; i--)
            {
                var entity = sorted[i];
                // Current entities whose Id is in modified are passed to handleModify with their
                // incoming match and are kept; the rest are removed. For example, current Ids 1,
                // 2, 3 with modified Ids 1, 3 removes entity 2.
                if (modified.TryGetValue(entity.Id, out var existingEntity))
                {
                    handleModify(existingEntity, entity);
                    continue;
                }

                removed.Add(entity);
                entities.Remove(entity);
            }

            // New entities are appended after the removals, and the same collection instance is
            // returned together with the removed list.
            foreach (var entity in added)
            {
                handleNew(entity);
                entities.Add(entity);
            }

            return (entities, removed);
        }
    }
}
