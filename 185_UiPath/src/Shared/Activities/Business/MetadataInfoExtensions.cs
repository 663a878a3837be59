/*
 * Reads string values from the MetadataInfoAttribute entries on a designer ModelProperty, keeping
 * those with a given key and, optionally, a given type. Both public helpers call one shared
 * lookup: one returns every "DependsOn" value, and the other returns the first "RealType" value or
 * null.
 */
using System;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;


namespace UiPath.Shared.Activities.Business
{

    internal static class MetadataInfoExtensions
    {

        public static IEnumerable<string> GetDependsOnPropertyName(ModelProperty property, string type = null) => GetInfoFromAttribute(property, "DependsOn", type);

        public static string GetRealType(ModelProperty property) => GetInfoFromAttribute(property, "RealType").FirstOrDefault();

        static IEnumerable<string> GetInfoFromAttribute(ModelProperty property, string key, string type = null)
        {
            AttributeCollection attributeCollection = property?.Attributes;
            if (attributeCollection == null)
            {
                // A null property or null attribute collection gives an empty sequence, so
                // GetRealType returns null instead of throwing.
                return Enumerable.Empty<string>();
            }

            List<string> result = new List<string>();

            foreach (object attr in attributeCollection)
            {
                if (attr is MetadataInfoAttribute attribute && attribute.Key == key)
                {
                    string value = attribute.Value;
                    // A null type accepts every attribute with the key; otherwise attribute.Type
                    // must equal it under ordinal, case-sensitive string comparison.
                    if (type == null)
                    {
                        result.Add(value);
                    }
                    else if (type == attribute.Type)
                    {
                        result.Add(value);
                    }
                }
            }

            return result;
        }

    }

}
