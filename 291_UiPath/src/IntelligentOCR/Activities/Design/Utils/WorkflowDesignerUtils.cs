/*
 * Turns designer model items into persistence-id and activity-name pairs, keeping the input order,
 * and returns them as an immutable array.
 */
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Collections.Immutable;
using UiPath.DocumentProcessing.Contracts;
using UiPath.IntelligentOCR.Activities.Extensions;

namespace UiPath.IntelligentOCR.Activities.Design.Utils
{
    internal static class WorkflowDesignerUtils
    {
        public static ImmutableArray<KeyValuePair<string, string>> GetChildActivities<T>(IEnumerable<ModelItem> items)
            where T : IPersistedActivity
        {
            var builder = ImmutableArray.CreateBuilder<KeyValuePair<string, string>>();
            foreach (var item in items)
            {
                var activityName = item.GetActivityName();
                var persistenceId = item.GetPersistenceId<T>();
                // The key is the persistence id and the value is the activity name. Duplicate ids
                // are all kept because the result is an array, not a dictionary.
                builder.Add(new KeyValuePair<string, string>(persistenceId, activityName));
            }
            return builder.ToImmutable();
        }
    }
}
