using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using System.Activities.Statements;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UiPath.Studio.Contracts.Desktop.MVVM;

namespace UiPath.Studio.Plugin.Workflow.Extensions
{
    /// <summary>
    /// The line numbers of the business designer: the activities of the workflow are numbered in
    /// order, "1", "2", ..., and the activities inside one of them get its number and their own
    /// ("2.1", "2.2"). Sequences are shown without a header, so they get no number: their activities
    /// go on with the numbering of the level that holds them.
    /// </summary>
    public static class BusinessLineNumbersExtensions
    {
        private static readonly ConditionalWeakTable<ModelItem, string> LineNumbers = new ConditionalWeakTable<ModelItem, string>();

        /// <summary>
        /// The line numbers of the container and of the activities inside it, numbered from the root
        /// of the workflow.
        /// </summary>
        public static IEnumerable<KeyValuePair<ModelItem, string>> GetLineNumbers(this ModelItem container, ModelService modelService)
        {
            var root = modelService?.Root ?? container?.Root;
            var lineNumbers = new List<KeyValuePair<ModelItem, string>>();
            if (root != null)
            {
                AddLineNumbers(root, string.Empty, lineNumbers, new HashSet<ModelItem>());
            }

            return container == null || container == root
                ? lineNumbers
                : lineNumbers.Where(pair => IsSelfOrInside(pair.Key, container)).ToList();
        }

        /// <summary>
        /// The line numbers of the workflow, worked out off the dispatcher's thread first and on it
        /// when that fails; none when both fail.
        /// </summary>
        public static async Task<IEnumerable<KeyValuePair<ModelItem, string>>> TryGetLineNumbers(this ModelItem container, ModelService modelService, IDispatcherService dispatcherService)
        {
            try
            {
                return await Task.Run(() => container.GetLineNumbers(modelService));
            }
            catch (Exception ex)
            {
                Trace.TraceError("Failed while calculating line numbers on non-UI thread. Retrying... " + ex);
            }

            try
            {
                return await dispatcherService.InvokeAsync(() => container.GetLineNumbers(modelService));
            }
            catch (Exception ex)
            {
                Trace.TraceError("Failed while calculating line numbers on UI thread. " + ex);
                return Enumerable.Empty<KeyValuePair<ModelItem, string>>();
            }
        }

        /// <summary>Gives each activity its line number; nothing when there are none.</summary>
        public static void SetLineNumbers(this IEnumerable<KeyValuePair<ModelItem, string>> lineNumbers)
        {
            foreach (var pair in lineNumbers ?? Enumerable.Empty<KeyValuePair<ModelItem, string>>())
            {
                LineNumbers.Remove(pair.Key);
                LineNumbers.Add(pair.Key, pair.Value);
            }
        }

        /// <summary>The line number that the activity was given last; null before it got one.</summary>
        public static string GetLineNumber(this ModelItem item) => item != null && LineNumbers.TryGetValue(item, out var number) ? number : null;

        /// <summary>The activity container (a sequence or any activity with an activity list) that holds the item.</summary>
        public static ModelItem GetParentContainer(this ModelItem item)
        {
            for (var parent = item?.Parent; parent != null; parent = parent.Parent)
            {
                if (parent.IsActivityContainer())
                {
                    return parent;
                }
            }

            return null;
        }

        /// <summary>The sequence without a header that holds the item; null when its container is no such sequence.</summary>
        public static ModelItem GetHeaderlessSequenceParentContainer(this ModelItem item)
        {
            var container = item.GetParentContainer();
            return IsHeaderlessSequence(container) ? container : null;
        }

        private static void AddLineNumbers(ModelItem item, string prefix, List<KeyValuePair<ModelItem, string>> lineNumbers, HashSet<ModelItem> visited)
        {
            var index = 0;
            foreach (var child in GetNumberedChildren(item, visited))
            {
                var number = prefix.Length == 0 ? $"{++index}" : $"{prefix}.{++index}";
                lineNumbers.Add(new KeyValuePair<ModelItem, string>(child, number));
                AddLineNumbers(child, number, lineNumbers, visited);
            }
        }

        // The activities right inside the item, in the order of its properties; those of a sequence
        // without a header stand in its place.
        private static IEnumerable<ModelItem> GetNumberedChildren(ModelItem item, HashSet<ModelItem> visited)
        {
            foreach (var property in item.Properties)
            {
                var values = property.IsCollection && property.Collection != null
                    ? property.Collection.AsEnumerable()
                    : new[] { property.Value };
                foreach (var value in values.Where(v => IsNumberedActivity(v) && visited.Add(v)))
                {
                    if (IsHeaderlessSequence(value))
                    {
                        foreach (var child in GetNumberedChildren(value, visited))
                        {
                            yield return child;
                        }
                    }
                    else
                    {
                        yield return value;
                    }
                }
            }
        }

        // Expressions are activities with a result; they are no lines of the workflow.
        private static bool IsNumberedActivity(ModelItem item) =>
            item != null && item.IsActivity() && !typeof(ActivityWithResult).IsAssignableFrom(item.ItemType);

        private static bool IsHeaderlessSequence(ModelItem item) =>
            item != null && typeof(Sequence).IsAssignableFrom(item.ItemType) && item.IsActivityContainer();

        private static bool IsSelfOrInside(ModelItem item, ModelItem container)
        {
            for (var current = item; current != null; current = current.Parent)
            {
                if (current == container)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
