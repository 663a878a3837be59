/*
 * Reads key and value pairs from MetadataInfoAttribute instances on a designer model property. It
 * collects the values stored under the "DependsOn" or "RealType" key, optionally filtered by the
 * attribute's Type.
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
            // Passing no type returns every DependsOn value, while a type keeps only attributes
            // whose Type matches exactly.
            return property.GetInfoFromAttribute("DependsOn", type);
        }

        public static string GetRealType(ModelProperty property)
        {
            var result = property.GetInfoFromAttribute("RealType");
            // Only the first RealType value is used; null comes back when the property has none.
            return result.FirstOrDefault();
        }

        private static IEnumerable<string> GetInfoFromAttribute(this ModelProperty property, string key, string type = null)
        {
            // A null property and a property with no attributes both yield an empty sequence
            // instead of failing.
            var attributes = property?.Attributes;

            if (attributes == null)
            {
                return Enumerable.Empty<string>();
            }

            List<string> result = new List<string>();

            foreach (var attr in attributes)
            {
                if (attr is MetadataInfoAttribute dependsOnAttribute &&
                    dependsOnAttribute.Key == key)
                {
                    var value = dependsOnAttribute.Value;

                    if (type == null)
                    {
                        result.Add(value);
                    }
                    else if (type == dependsOnAttribute.Type)
                    {
                        result.Add(value);
                    }
                }
            }

            return result;
        }
    }
}
