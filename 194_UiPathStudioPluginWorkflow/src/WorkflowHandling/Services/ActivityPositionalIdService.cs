using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Models;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling.Services
{
    /// <summary>
    /// The place of each activity in a workflow's activity tree, as a path of child indexes from
    /// the root: two workflows of the same shape give their matching activities the same positions.
    /// Expressions are not counted as activities.
    /// </summary>
    public class ActivityPositionalIdService
    {
        /// <summary>
        /// The positions of the activities under <paramref name="root"/> (the model's root when
        /// null), keyed by IdRef; the root takes <paramref name="start"/>
        /// (<see cref="ActivityPositionalId.RootId"/> when null), and an item that is no activity
        /// (the workflow's activity builder) passes its position on to its first activity level.
        /// Activities without an IdRef keep their place but are left out.
        /// </summary>
        public IReadOnlyDictionary<ActivityId, ActivityPositionalId> BuildPath(IModelService modelService, ModelItem root, ActivityPositionalId start)
        {
            var positions = new Dictionary<ActivityId, ActivityPositionalId>();
            var visited = new HashSet<ModelItem>();
            var item = root ?? modelService?.Root;
            if (item == null)
            {
                return positions;
            }

            var startId = start ?? ActivityPositionalId.RootId;
            if (IsCountedActivity(item))
            {
                Visit(item, startId, positions, visited);
            }
            else
            {
                VisitChildren(item, startId, positions, visited);
            }

            return positions;
        }

        private static void Visit(ModelItem activity, ActivityPositionalId position, Dictionary<ActivityId, ActivityPositionalId> positions, HashSet<ModelItem> visited)
        {
            if (!visited.Add(activity))
            {
                return;
            }

            var idRef = activity.GetActivityIdRef();
            if (!string.IsNullOrEmpty(idRef))
            {
                positions[new ActivityId(idRef)] = position;
            }

            VisitChildren(activity, position, positions, visited);
        }

        private static void VisitChildren(ModelItem item, ActivityPositionalId position, Dictionary<ActivityId, ActivityPositionalId> positions, HashSet<ModelItem> visited)
        {
            var index = 0;
            foreach (var child in GetChildActivities(item, new HashSet<ModelItem> { item }))
            {
                Visit(child, position + index++, positions, visited);
            }
        }

        /// <summary>
        /// The nearest activities below the item, in property order: through collections and
        /// through items that are no activities (flowchart steps, branches, delegates).
        /// </summary>
        private static IEnumerable<ModelItem> GetChildActivities(ModelItem item, HashSet<ModelItem> seen)
        {
            foreach (var property in item.Properties)
            {
                var values = property.IsCollection && property.Collection != null
                    ? property.Collection.AsEnumerable()
                    : property.IsDictionary && property.Dictionary != null
                        ? property.Dictionary.Values
                        : new[] { property.Value };

                foreach (var value in values.Where(v => v != null && seen.Add(v)))
                {
                    if (IsCountedActivity(value))
                    {
                        yield return value;
                    }
                    else if (!typeof(Activity).IsAssignableFrom(value.ItemType))
                    {
                        foreach (var nested in GetChildActivities(value, seen))
                        {
                            yield return nested;
                        }
                    }
                }
            }
        }

        private static bool IsCountedActivity(ModelItem item) =>
            typeof(Activity).IsAssignableFrom(item.ItemType) && !typeof(ITextExpression).IsAssignableFrom(item.ItemType);
    }
}
