/*
 * Extension methods for schema matching groups that classify a group by type, find its on-screen
 * rectangle from its mappings' target UI elements, and order groups for execution. Groups with a
 * positive execution priority come first, highest priority first. The remaining groups follow,
 * arranged by their bounds through OrderByRow.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.Semantic.Activities.Extensions
{
    internal static class SchemaMatchingGroupExtensions
    {
        public static bool IsTable(this SchemaMatchingGroup schemaMatchingGroup)
        {
            return schemaMatchingGroup?.Type == SchemaMatchingGroupType.Table;
        }

        public static bool IsDateTime(this SchemaMatchingGroup schemaMatchingGroup)
        {
            return schemaMatchingGroup?.Type == SchemaMatchingGroupType.DateTime;
        }

        /// <summary>
        /// Returns Rectangle.Empty for a group with no elements, or when no target element has a
        /// raw UI node.
        /// </summary>
        public static Rectangle GetBounds(this SchemaMatchingGroup schemaMatchingGroup)
        {
            if (!schemaMatchingGroup.Elements.Any())
            {
                return Rectangle.Empty;
            }

            //targetElement of the mapping is the element which the bounds of the group should be retrieved from
            // which in this case is the 'DateGroup' element

            if (schemaMatchingGroup.IsDateTime())
            {
                // A DateTime group uses its date-group reference element's Bounds. If it has none,
                // it falls through to the generic Area lookup below.
                var dateGroupMapping = schemaMatchingGroup.Elements.FirstOrDefault(e => e.TargetElement.TryGetRawUiNodeElement(out var rawUiElem) && rawUiElem is DOMRawUiNodeElement domRawUiElem && domRawUiElem.IsDateGroupRefElement);
                if(dateGroupMapping != null)
                {
                    return dateGroupMapping.TargetElement.Bounds;
                }
            }

            foreach (var element in schemaMatchingGroup.Elements)
            {
                //targetElement of the mapping is the element which the bounds of the group should be retrieved from
                // which in this case is the 'Table' element
                if (element.TargetElement.TryGetRawUiNodeElement(out var rawUiElem))
                {
                    return rawUiElem.Area;
                }
            }

            return Rectangle.Empty;
        }


        public static IEnumerable<SchemaMatchingGroup> OrderByTargetPriority(this IEnumerable<SchemaMatchingGroup> groups)
        {
            var groupsArray = groups?.ToArray();
            // Null input returns null, and an empty input returns the empty array.
            if (groupsArray is null || groupsArray.Length == 0) return groupsArray;

            // OrderByDescending is stable, so groups with equal priority keep their input order.
            var result = groupsArray.Where(e => GetExecutionPriority(e) > 0)
                .OrderByDescending(e => GetExecutionPriority(e)).ToList();
            result.AddRange(groupsArray.Where(e => GetExecutionPriority(e) <= 0).OrderByRow(e => GetBounds(e)));
            return result;
        }

        /// <summary>
        /// A group's priority is the highest priority among its target elements, so priorities 3, 0
        /// and 5 give 5; it is 0 when the group or its Elements is null.
        /// </summary>
        public static int GetExecutionPriority(this SchemaMatchingGroup schemaMatchingGroup)
            => schemaMatchingGroup?.Elements?.MaxOrDefault(e => e.TargetElement.ExecutionPriority) ?? 0;
    }
}
