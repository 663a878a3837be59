/*
 * Reads values stored in MetadataInfoAttribute entries on a designer model property, filtered by
 * key and optionally by type.
 */
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Shared.Activities.Business
{
    internal static class MetadataInfoExtensions
    {
        public static IEnumerable<string> GetDependsOnPropertyName(ModelProperty property, string type = null)
        {
            return GetInfoFromAttribute(property: property, key: "DependsOn", type: type);
        }

        public static string GetRealType(ModelProperty property)
        {
            // Returns the first RealType value, or null when none matches.
            return GetInfoFromAttribute(property: property, key: "RealType").FirstOrDefault();
        }

        /// <summary>
        /// Collects Value from every MetadataInfoAttribute whose Key matches, in attribute order,
        /// and a null type skips the Type check. Example: entries (DependsOn, A, X) and (DependsOn,
        /// B, Y) give [X, Y] for type null and [X] for type "A".
        /// </summary>
        internal static IEnumerable<string> GetInfoFromAttribute(this ModelProperty property, string key, string type = null)
        {
            var attributes = property?.Attributes;
            // A null property or a null attribute collection yields an empty sequence rather than
            // throwing.
            if (attributes is null)
            {
                return Enumerable.Empty<string>();
            }
            List<string> ret = new List<string>();

            foreach (var attribute in attributes)
            {
                var mia = attribute as MetadataInfoAttribute;
                if (mia is null || mia.Key != key)
                {
                    continue;
                }
                var attrValue = mia.Value;
                if (type is null)
                {
                    ret.Add(attrValue);
                }
                else if (type == mia.Type)
                {
                    ret.Add(attrValue);
                }
            }

            return ret;
        }
    }
}
