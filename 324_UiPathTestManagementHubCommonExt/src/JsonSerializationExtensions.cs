/*
 * Serializes either one object or a sequence of objects to indented JSON. Both public overloads
 * get their settings from the same private helper and then call JsonConvert. The helper passes the
 * caller's list of property names to SelectiveSerializationResolver, which it sets as the contract
 * resolver.
 */
namespace UiPath.TestManagementHub.Common.Extensions;

using System.Collections.Generic;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.JsonContractResolvers;

public static class JsonSerializationExtensions
{
    public static string SelectiveSerializeToJson<T>(this IEnumerable<T> objectsToSerialize, IList<string> propertiesToSerialize)
    {
        var serializerSettings = GetJsonSerializerSettings(propertiesToSerialize);

        var serializedObjects = JsonConvert.SerializeObject(objectsToSerialize, serializerSettings);

        return serializedObjects;
    }

    public static string SelectiveSerializeToJson<T>(this T objectToSerialize, IList<string> propertiesToSerialize)
    {
        var serializerSettings = GetJsonSerializerSettings(propertiesToSerialize);

        var serializedObject = JsonConvert.SerializeObject(objectToSerialize, serializerSettings);

        return serializedObject;
    }

    private static JsonSerializerSettings GetJsonSerializerSettings(IList<string> propertiesToSerialize)
    {
        // Dates are written as ISO 8601 text after conversion to UTC. DateParseHandling only
        // matters when reading JSON, where it keeps date-like strings as plain strings.
        var serializerSettings = new JsonSerializerSettings
        {
            DateTimeZoneHandling = DateTimeZoneHandling.Utc,
            DateParseHandling = DateParseHandling.None,
            DateFormatHandling = DateFormatHandling.IsoDateFormat,
            Formatting = Formatting.Indented,

            ContractResolver = new SelectiveSerializationResolver(propertiesToSerialize)
        };

        return serializerSettings;
    }
}
