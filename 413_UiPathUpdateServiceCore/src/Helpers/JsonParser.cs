/*
 * Serializes objects to JSON and deserializes JSON into a requested type with Newtonsoft.Json,
 * with type-name handling turned off so no $type metadata is written or honored.
 */
using Newtonsoft.Json;

namespace UiPath.UpdateService.Core.Helpers;

internal static class JsonParser
{
    public static string SimpleSerializeObject(object value)
    {
        JsonSerializerSettings settings = new() { TypeNameHandling = TypeNameHandling.None };
        return JsonConvert.SerializeObject(value, settings);
    }

    public static T DeserializeObject<T>(string jsonValue)
    {
        JsonSerializerSettings settings = new() { TypeNameHandling = TypeNameHandling.None };
        return JsonConvert.DeserializeObject<T>(jsonValue, settings);
    }
}
