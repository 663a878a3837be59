/*
 * Extension methods that collect key/value pairs from MetadataInfoAttribute instances on model
 * properties, model items or attribute collections. Every overload ends in GetMetadataInternal.
 * That method recognises the attribute by one of two full type names and reads Key and Value
 * through ReflectionMagic's dynamic wrapper, so both types are handled alike. A pair is kept only
 * when its key is a string and its value is a string or null, and searchedKey filters by exact
 * key. An error while reading one attribute is traced, and that attribute is skipped.
 */
using System;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ReflectionMagic;
using UiPath.Shared;

namespace UiPath.Studio.Plugin.Workflow.Toolbox
{
    public static class MetadataInfoUtils
    {
        /// <summary>
        /// A null model property or item gives an empty sequence instead of throwing.
        /// </summary>
        public static IEnumerable<(string Key, string Value)> GetMetadata(this ModelProperty modelProperty)
            => (modelProperty?.Attributes.GetMetadata()) ?? Enumerable.Empty<(string, string)>();

        /// <summary>
        /// The key filter runs over the full unfiltered list, which gives the same result as
        /// passing searchedKey down.
        /// </summary>
        public static IEnumerable<(string Key, string Value)> GetMetadata(this ModelProperty modelProperty, string searchedKey)
            => modelProperty.GetMetadata().Where(tuple => tuple.Key == searchedKey);

        public static IEnumerable<(string Key, string Value)> GetMetadata(this ModelItem modelItem)
            => (modelItem?.Attributes.GetMetadata()) ?? Enumerable.Empty<(string, string)>();

        public static IEnumerable<(string Key, string Value)> GetMetadata(this AttributeCollection attributes, string searchedKey = null)
            => GetMetadataInternal(attributes, searchedKey);
        public static IEnumerable<(string Key, string Value)> GetMetadata(this IEnumerable<Attribute> attributes, string searchedKey = null)
            => GetMetadataInternal(attributes, searchedKey);

        private static IEnumerable<(string, string)> GetMetadataInternal(System.Collections.IEnumerable attributes, string searchedKey)
        {
            if (attributes == null)
            {
                return Enumerable.Empty<(string Key, string Value)>();
            }

            // Pairs are gathered into a list, so every attribute is read once when the method is
            // called rather than lazily.
            List<(string Key, string Value)> metadata = new List<(string Key, string Value)>();
            foreach (object attribute in attributes)
            {
                try
                {
                    if (attribute.GetType().FullName == "UiPath.Shared.Activities.MetadataInfoAttribute"
                        || attribute.GetType().FullName == "UiPath.Studio.Plugin.Workflow.Toolbox.MetadataInfoAttribute")
                    {
                        dynamic dynamicAttribute = attribute.AsDynamic();
                        string key = dynamicAttribute.Key as string;

                        if (key != null && (dynamicAttribute.Value is string || dynamicAttribute.Value == null))
                        {
                            if (searchedKey == null || searchedKey == key)
                            {
                                metadata.Add((key, (string)dynamicAttribute.Value));
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    // The exception is passed to Trace, and the loop moves on to the next
                    // attribute.
                    exception.Trace();
                }
            }

            return metadata;
        }
    }
}
