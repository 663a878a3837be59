using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace UiPath.LanguageModel.Workflow.Utils;

/// <summary>
/// Caches reflection lookups per closed type name and member name.
/// </summary>
internal class CachedMemberRetriever
{
    IDictionary<string, MethodInfo> CachedMethodInfos = new ConcurrentDictionary<string, MethodInfo>();
    IDictionary<string, PropertyInfo> CachedPropInfos = new ConcurrentDictionary<string, PropertyInfo>();

    public MethodInfo GetCachedMethod(object value, string methodName, System.Type[] typeHints = null)
    {
        var propertyKey = SerializerUtils.GetClosedGenericTypeName(value.GetType()) + "." + methodName;
        // The check and the add are separate steps, so two threads can race on a new key and one
        // Add throws.
        if (!CachedMethodInfos.ContainsKey(propertyKey))
        {
            // The key omits the type hints, so an overload found first is reused for later calls
            // with other hints.
            CachedMethodInfos.Add(propertyKey, typeHints is null ?
                value.GetType().GetMethod(methodName) :
                value.GetType().GetMethod(methodName, typeHints));
        }
        return CachedMethodInfos[propertyKey];
    }

    public PropertyInfo GetCachedProperty(object value, string propName)
    {
        var propertyKey = SerializerUtils.GetClosedGenericTypeName(value.GetType()) + "." + propName;
        if (!CachedPropInfos.ContainsKey(propertyKey))
        {
            CachedPropInfos.Add(propertyKey, value.GetType().GetProperty(propName));
        }
        return CachedPropInfos[propertyKey];
    }
}
