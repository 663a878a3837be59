// Stand-in for RestSharp's Json.NET serializer add-on (106 line): makes a RestSharp 106 client
// write request bodies and read responses with Json.NET. Written from part 217's callers only.
using Newtonsoft.Json;
using RestSharp.Serialization;

namespace RestSharp.Serializers.NewtonsoftJson
{
    public static class RestClientExtensions
    {
        public static IRestClient UseNewtonsoftJson(this IRestClient client) => client.UseSerializer(() => new JsonNetSerializer());
    }

    public class JsonNetSerializer : IRestSerializer
    {
        public string[] SupportedContentTypes { get; } = { "application/json", "text/json", "text/x-json", "text/javascript", "*+json" };

        public DataFormat DataFormat => DataFormat.Json;

        public string ContentType { get; set; } = "application/json";

        public string Serialize(object obj) => JsonConvert.SerializeObject(obj);

        public string Serialize(Parameter parameter) => JsonConvert.SerializeObject(parameter.Value);

        public T Deserialize<T>(IRestResponse response) => JsonConvert.DeserializeObject<T>(response.Content);
    }
}
