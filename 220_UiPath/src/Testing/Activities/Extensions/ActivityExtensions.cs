using System.Activities;
using System.Collections.Generic;

namespace UiPath.Testing.Activities.Extensions
{
    public static class ActivityExtensions
    {
        /// <summary>
        /// The activity and every activity below it, parents before their children.
        /// </summary>
        public static IEnumerable<Activity> GetFlatList(this Activity root)
        {
            var result = new List<Activity>();
            var pending = new Stack<Activity>();
            pending.Push(root);
            while (pending.Count > 0)
            {
                var activity = pending.Pop();
                result.Add(activity);
                foreach (var child in WorkflowInspectionServices.GetActivities(activity))
                    pending.Push(child);
            }
            return result;
        }
    }
}
