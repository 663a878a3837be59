using Newtonsoft.Json;

namespace UiPath.Shared
{
    public static class JsonParser
    {
        public static T DeserializeObject<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }
}
