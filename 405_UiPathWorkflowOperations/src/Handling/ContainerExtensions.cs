using System;
using System.Activities;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UiPath.Workflow.Operations.Handling;

public static class ContainerExtensions
{
    /// <summary>
    /// True for an activity that holds exactly one child (a body), so starting it always starts that child:
    /// one property holding an activity or an activity delegate, and no collection of children. Expression
    /// properties (activities with a result) are not children.
    /// </summary>
    public static bool IsSingleChildContainer(this object activity)
    {
        if (activity == null)
        {
            return false;
        }

        var properties = activity.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.GetIndexParameters().Length == 0).ToList();
        if (properties.Any(p => IsChildCollection(p.PropertyType)))
        {
            return false;
        }

        return properties.Count(p => IsChild(p.PropertyType)) == 1;
    }

    private static bool IsChild(Type type) =>
        (typeof(Activity).IsAssignableFrom(type) && !typeof(ActivityWithResult).IsAssignableFrom(type))
        || typeof(ActivityDelegate).IsAssignableFrom(type);

    private static bool IsChildCollection(Type type)
    {
        if (type == typeof(string))
        {
            return false;
        }

        var element = type.GetInterfaces().Append(type)
            .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))
            .Select(i => i.GetGenericArguments()[0]).FirstOrDefault();
        if (element == null)
        {
            return false;
        }

        // Nodes, states, catches and branches hold the activities they run.
        return IsChild(element) || element.Name == "FlowNode" || element.BaseType?.Name == "FlowNode"
               || element.GetProperties().Any(p => IsChild(p.PropertyType));
    }
}
