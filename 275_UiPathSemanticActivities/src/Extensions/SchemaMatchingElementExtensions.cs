/*
 * Extension methods over schema matching elements: finding the first element whose target or
 * source identifier equals a given one, and ordering elements by the priority of their target
 * elements.
 */
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Extensions
{
    internal static class SchemaMatchingElementExtensions
    {
        /// <summary>
        /// Whether the field fills a table cell: its target element is part of a table.
        /// </summary>
        public static bool IsPartOfTable(this SchemaMatchingElement field) => field?.TargetElement?.IsPartOfTable() == true;

        /// <summary>
        /// Returns only the first match; a null collection gives null instead of throwing, and a
        /// null identifier matches elements whose target identifier is also null.
        /// </summary>
        public static SchemaMatchingElement? GetElementByTargetIdentifier(this IEnumerable<SchemaMatchingElement> elements, string? identifier)
        {
            if (elements == null)
                return null;

            return elements.FirstOrDefault(e => e.TargetIdentifier == identifier);
        }

        /// <summary>
        /// Same lookup as above, keyed on the source side.
        /// </summary>
        public static SchemaMatchingElement? GetElementBySourceIdentifier(this IEnumerable<SchemaMatchingElement> elements, string? identifier)
        {
            if (elements == null)
                return null;

            return elements.FirstOrDefault(e => e.SourceIdentifier == identifier);
        }

        public static IEnumerable<SchemaMatchingElement> OrderByTargetPriority(this IEnumerable<SchemaMatchingElement> elements)
        {
            return elements.OrderByPriority(e => e.TargetElement);
        }
    }
}
