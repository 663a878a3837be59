/*
 * Collects the arguments of an activity into one sequence, including arguments nested at any depth
 * inside its properties.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Activities.System.Design.Rules.Helpers
{
    internal static class ActivityModelExtensions
    {
        public static IEnumerable<IArgumentModel> GetActivityAllLevelsArguments(this IActivityModel activityModel)
        {
            var nestedArguments = new List<IArgumentModel>();
            GetPropertyArguments(activityModel.Properties, nestedArguments);
            // Union drops duplicates using the argument type's equality, so an argument found both
            // nested and directly on the activity appears once. Nested arguments come first in the
            // result.
            return nestedArguments.Union(activityModel.Arguments);
        }

        private static void GetPropertyArguments(IReadOnlyCollection<IPropertyModel> properties,
            List<IArgumentModel> nestedArguments)
        {
            // A null or empty property collection ends the recursion. Each property adds its own
            // arguments and then recurses into its sub-properties, depth-first.
            if (properties == null || !properties.Any())
            {
                return;
            }

            foreach (var property in properties)
            {
                nestedArguments.AddRange(property.Arguments);
                GetPropertyArguments(property.Properties, nestedArguments);
            }
        }
    }
}
