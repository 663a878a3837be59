using System;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using UiPath.Studio.Plugin.Workflow.Extensions;

namespace UiPath.Studio.Plugin.Workflow.Utilities
{
    /// <summary>
    /// Model item queries that the designer's view models and behaviors call through this class; the
    /// variable queries are the model item extensions'.
    /// </summary>
    public static class ModelItemHelper
    {
        public static IReadOnlyDictionary<string, Type> GetInScopeVariableContext(ModelItem item) =>
            item?.GetInScopeVariableContext() ?? new Dictionary<string, Type>();

        public static string GetVariableName(ModelItem variable) => variable?.GetVariableName();

        /// <summary>
        /// The properties of the item and, depth first, of the model items that its property values
        /// hold; each model item is visited once. Null for a null item.
        /// </summary>
        public static IEnumerable<ModelProperty> GetAllProperties(this ModelItem item)
        {
            if (item == null)
            {
                return null;
            }

            var properties = new List<ModelProperty>();
            var visited = new HashSet<ModelItem>();
            var pending = new Stack<ModelItem>();
            pending.Push(item);
            while (pending.Count > 0)
            {
                var current = pending.Pop();
                if (!visited.Add(current))
                {
                    continue;
                }

                foreach (var property in current.Properties)
                {
                    properties.Add(property);
                    if (property.Value != null)
                    {
                        pending.Push(property.Value);
                    }
                }
            }

            return properties;
        }
    }
}
