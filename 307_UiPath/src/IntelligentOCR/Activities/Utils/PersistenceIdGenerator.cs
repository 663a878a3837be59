/*
 * Keeps activity persistence ids unique across calls. Missing ids are filled in, and a newly seen
 * activity whose id was already known is given a fresh one. Each call replaces the remembered
 * activities and ids with the current batch.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;

namespace UiPath.IntelligentOCR.Activities.Utils
{
    internal class PersistenceIdGenerator
    {
        public const string IdPrefix = "UI";

        private List<IPersistedActivity> _existingActivities = new List<IPersistedActivity>();
        private HashSet<string> _existingPersistenceIds = new HashSet<string>();

        internal void EnsureUniquePersistenceIds(IEnumerable<IPersistedActivity> activities)
        {
            var ids = new HashSet<string>();
            var newActivities = new List<IPersistedActivity>();
            foreach (var activity in activities)
            {
                if (string.IsNullOrEmpty(activity.PersistenceId))
                {
                    activity.PersistenceId = GeneratePersistenceId();
                }
                else if (!_existingActivities.Contains(activity) && _existingPersistenceIds.Contains(activity.PersistenceId))
                {
                    activity.PersistenceId = GeneratePersistenceId();
                }
                
                ids.Add(activity.PersistenceId);
                newActivities.Add(activity);
            }

            _existingPersistenceIds = ids;
            _existingActivities = newActivities;
        }

        public static string GeneratePersistenceId()
        {
            // Produces "UI" followed by 32 hexadecimal digits with no hyphens.
            return IdPrefix + System.Guid.NewGuid().ToString("N");
        }
    }
}
