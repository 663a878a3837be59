using System.Activities;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UiPath.Studio.Plugin.Workflow.Extensions
{
    /// <summary>
    /// Finds the child activities of an activity through its public properties: activities held
    /// directly or in lists (argument expressions and variable defaults are not children here). With includeNonActivityScopes the search also goes through the
    /// objects that hold activities without being one (flowchart nodes, states and transitions,
    /// activity delegates and their handlers).
    /// </summary>
    internal static class ActivityReflectedInformation
    {
        public static IEnumerable<Activity> GetChildren(Activity activity, bool includeNonActivityScopes)
        {
            var children = new List<Activity>();
            var visited = new HashSet<object>(ReferenceEqualityComparer.Instance) { activity };
            CollectChildren(activity, includeNonActivityScopes, visited, children);
            return children;
        }

        private static void CollectChildren(object owner, bool includeNonActivityScopes, HashSet<object> visited, List<Activity> children)
        {
            foreach (var property in owner.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetIndexParameters().Length > 0 || !property.CanRead || IsSkipped(property.PropertyType))
                {
                    continue;
                }

                object value;
                try
                {
                    value = property.GetValue(owner);
                }
                catch (TargetInvocationException)
                {
                    continue;
                }

                foreach (var item in value is IEnumerable list && value is not string ? list.Cast<object>() : new[] { value })
                {
                    Visit(item, includeNonActivityScopes, visited, children);
                }
            }
        }

        private static void Visit(object value, bool includeNonActivityScopes, HashSet<object> visited, List<Activity> children)
        {
            if (value == null || !visited.Add(value))
            {
                return;
            }

            if (value is Activity child)
            {
                children.Add(child);
                return;
            }

            if (includeNonActivityScopes && IsNonActivityScope(value))
            {
                CollectChildren(value, includeNonActivityScopes, visited, children);
            }
        }

        private static bool IsNonActivityScope(object value)
        {
            var type = value.GetType();
            return value is ActivityDelegate
                || type.Namespace == typeof(System.Activities.Statements.FlowNode).Namespace && !type.IsPrimitive;
        }

        private static bool IsSkipped(System.Type type)
        {
            return type.IsPrimitive || type == typeof(string) || typeof(Variable).IsAssignableFrom(type) || typeof(Argument).IsAssignableFrom(type);
        }

        private sealed class ReferenceEqualityComparer : IEqualityComparer<object>
        {
            public static readonly ReferenceEqualityComparer Instance = new ReferenceEqualityComparer();

            public new bool Equals(object x, object y) => ReferenceEquals(x, y);

            public int GetHashCode(object obj) => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
        }
    }
}
