// Stand-in for the search client's Json.NET source serializer (NEST.JsonNetSerializer, not served
// here): the documents' own types go through Json.NET with the settings the caller makes; the
// client's request and response types stay with its built-in serializer.
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Elasticsearch.Net;
using Newtonsoft.Json;

namespace Nest.JsonNetSerializer
{
    public class JsonNetSerializer : IElasticsearchSerializer
    {
        private static readonly Encoding Utf8 = new UTF8Encoding(false);
        private readonly IElasticsearchSerializer _builtin;
        private readonly JsonSerializer _serializer;

        public JsonNetSerializer(IElasticsearchSerializer builtinSerializer, IConnectionSettingsValues connectionSettings,
            Func<JsonSerializerSettings> jsonSerializerSettingsFactory = null)
        {
            _builtin = builtinSerializer;
            _serializer = JsonSerializer.Create(jsonSerializerSettingsFactory?.Invoke() ?? new JsonSerializerSettings());
        }

        private static bool IsClientType(Type type) =>
            type.Assembly == typeof(IElasticClient).Assembly || type.Assembly == typeof(IElasticLowLevelClient).Assembly;

        public object Deserialize(Type type, Stream stream)
        {
            if (IsClientType(type))
            {
                return _builtin.Deserialize(type, stream);
            }

            using (var reader = new JsonTextReader(new StreamReader(stream, Utf8, true, 1024, leaveOpen: true)))
            {
                return _serializer.Deserialize(reader, type);
            }
        }

        public T Deserialize<T>(Stream stream) => (T)Deserialize(typeof(T), stream);

        public Task<object> DeserializeAsync(Type type, Stream stream, CancellationToken cancellationToken = default) =>
            Task.FromResult(Deserialize(type, stream));

        public Task<T> DeserializeAsync<T>(Stream stream, CancellationToken cancellationToken = default) =>
            Task.FromResult(Deserialize<T>(stream));

        public void Serialize<T>(T data, Stream stream, SerializationFormatting formatting = SerializationFormatting.None)
        {
            if (data != null && IsClientType(data.GetType()))
            {
                _builtin.Serialize(data, stream, formatting);
                return;
            }

            using (var writer = new JsonTextWriter(new StreamWriter(stream, Utf8, 1024, leaveOpen: true)))
            {
                writer.Formatting = formatting == SerializationFormatting.Indented ? Formatting.Indented : Formatting.None;
                _serializer.Serialize(writer, data);
            }
        }

        public Task SerializeAsync<T>(T data, Stream stream, SerializationFormatting formatting = SerializationFormatting.None,
            CancellationToken cancellationToken = default)
        {
            Serialize(data, stream, formatting);
            return Task.CompletedTask;
        }
    }
}
