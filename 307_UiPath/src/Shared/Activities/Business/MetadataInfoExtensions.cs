/*
 * Reads key/value pairs that `MetadataInfoAttribute` attaches to designer model properties.
 * `GetInfoFromAttribute` collects the values whose key matches, optionally only those whose `Type`
 * also matches. A null property or null attribute set yields an empty sequence, and the two public
 * helpers are thin wrappers over this lookup.
 */
using System.Collections.Generic;
using System.Linq;

using System.Activities.Presentation.Model;

namespace UiPath.Shared.Activities.Business {
    internal static class MetadataInfoExtensions {
        /// <summary>
        /// Values under the key `DependsOn`, narrowed to one `Type` when `type` is given.
        /// </summary>
        public static IEnumerable<string> GetDependsOnPropertyName( ModelProperty property, string type = null) {
            return GetInfoFromAttribute(property, "DependsOn", type);
        }

        public static string GetRealType(ModelProperty property) {
            // Only the first `RealType` value is used; the result is null when there is none.
            return GetInfoFromAttribute(property, "RealType").FirstOrDefault();
        }

        internal static IEnumerable<string> GetInfoFromAttribute(ModelProperty property, string key, string type = null) {
            var attributes = property?.Attributes;
            if (attributes == null)
                return Enumerable.Empty<string>();
            var result = new List<string>();
            foreach (var attr in attributes) {
                var metadataAttr = attr as MetadataInfoAttribute;
                if (metadataAttr != null && metadataAttr.Key == key) {
                    string value = metadataAttr.Value;
                    // A null `type` disables the filter; otherwise the match is an exact,
                    // case-sensitive string comparison.
                    if (type == null) {
                        result.Add(value);
                    }
                    else if (type == metadataAttr.Type) { 
                        result.Add(value);
                    }
                }
            }
            return result;
        }
    }
}
