/*
 * Json.NET contract resolver that serializes members as if their Json attributes were absent.
 * Every property the default resolver finds is un-ignored, loses any custom converter, and takes
 * its CLR member name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.PackageBindings
{
    internal sealed class IgnoreJsonAttributesResolver : DefaultContractResolver
    {
        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            IList<JsonProperty> properties = base.CreateProperties(type, memberSerialization);
            foreach(JsonProperty property in properties)
            {
                property.Ignored = false;
                property.Converter = null;
                // For example, a member Foo marked [JsonProperty("x")] is written as "Foo".
                property.PropertyName = property.UnderlyingName;
            }
            return properties;
        }
    }
}
