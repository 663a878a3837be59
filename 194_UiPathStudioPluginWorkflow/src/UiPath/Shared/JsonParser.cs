using Newtonsoft.Json;

namespace UiPath.Shared
{
    /// <summary>
    /// The plug-in's JSON reading and writing (workflow information files, activity
    /// recommendation requests), with the type-name handling and formatting each caller asks for.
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
