/*
 * Collects string values from MetadataInfoAttribute entries on a designer ModelProperty, matching
 * by key and optionally by type. Both public extensions delegate to one private filter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Activities.Presentation.Model;

namespace UiPath.Shared.Activities.Business
{
    internal static class MetadataInfoExtensions
    {
        public static IEnumerable<string> GetDependsOnPropertyName(this ModelProperty property, string type = null) =>
            GetInfoFromAttribute(property, "DependsOn", type);

        /// <summary>
        /// Returns null when no attribute has the RealType key, and the first match in attribute
        /// order when several do.
        /// </summary>
        public static string GetRealType(this ModelProperty property) =>
            GetInfoFromAttribute(property, "RealType").FirstOrDefault();

        private static IEnumerable<string> GetInfoFromAttribute(this ModelProperty property, string key, string type = null)
        {
            var attributes = property?.Attributes;

            // A null property or attribute collection yields an empty sequence instead of
            // throwing.
            if (attributes == null)
                return Enumerable.Empty<string>();

            var values = new List<string>();
            foreach (var item in attributes)
            {
                if (item is MetadataInfoAttribute info)
                {
                    if (key == info.Key)
                    {
                        var v = info.Value;
                        // A null type accepts every matching key, while a type of "X" keeps only
                        // attributes whose Type is "X". Duplicate values are all kept.
                        if (type == null)
                            values.Add(v);
                        else if (type == info.Type)
                            values.Add(v);
                    }
                }
            }

            return values;
        }
    }
}
