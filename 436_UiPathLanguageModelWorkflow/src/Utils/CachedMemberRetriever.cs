/*
 * Caches reflected public methods and properties by runtime type and member name, so repeated
 * lookups reuse the stored MethodInfo or PropertyInfo. Keys start with the closed generic type
 * name, so each closed form of a generic type gets its own entries.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace UiPath.LanguageModel.Workflow.Utils;

internal class CachedMemberRetriever
{
    /// <summary>
    /// Keyed by type name, method name and, when given, the comma-joined type hints; a lookup that
    /// finds no method stores null, which is then returned on later calls.
    /// </summary>
    IDictionary<string, MethodInfo> CachedMethodInfos = new ConcurrentDictionary<string, MethodInfo>();
    IDictionary<string, PropertyInfo> CachedPropInfos = new ConcurrentDictionary<string, PropertyInfo>();

    public MethodInfo GetCachedMethod(object value, string methodName, System.Type[] typeHints = null)
    {
        var propertyKey = SerializerUtils.GetClosedGenericTypeName(value.GetType()) + "." + methodName +
            (typeHints is null ? string.Empty : "(" + string.Join(",", (object[])typeHints) + ")");
        // The check and the store are separate steps; concurrent stores of the same key simply overwrite.
        if (!CachedMethodInfos.ContainsKey(propertyKey))
        {
            // The key includes the type hints, so each overload is cached separately.
            CachedMethodInfos[propertyKey] = (typeHints is null ?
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
