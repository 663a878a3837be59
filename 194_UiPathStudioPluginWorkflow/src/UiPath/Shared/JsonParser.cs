using Newtonsoft.Json;

namespace UiPath.Shared
{
    /// <summary>
    /// The plug-in's JSON reading and writing (workflow information files, activity
    /// recommendation requests, mocking settings), with the type-name handling and formatting each caller asks for.
    /// </summary>
    internal static class JsonParser
    {
        public static T DeserializeObject<T>(string json, TypeNameHandling typeNameHandling)
        {
            return JsonConvert.DeserializeObject<T>(json, new JsonSerializerSettings
            {
                TypeNameHandling = typeNameHandling,
                TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple
            });
        }

        /// <summary>
        /// Reads a JSON text (a settings file's contents) as T, with the default settings.
        /// </summary>
        public static T DeserializeObject<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static string SerializeObject(object value, TypeNameHandling typeNameHandling, Formatting formatting, NullValueHandling nullValueHandling)
        {
            return JsonConvert.SerializeObject(value, formatting, new JsonSerializerSettings
            {
                TypeNameHandling = typeNameHandling,
                TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple,
                NullValueHandling = nullValueHandling
            });
        }
    }
}
