// Stand-in for the UI-automation library's integration API (see the csproj): the requests, answers and payloads that
// the studio and part 400 exchange, and the communication channel they travel on. The channel does the real work on
// a named pipe: one JSON message per line, the request, then (where the server asks for it) the answer on the same
// connection.
using System.IO;
using System.IO.Pipes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.UIAutomationNext.API.Contracts;
using UiPath.UIAutomationNext.API.Enums;
using UiPath.UIAutomationNext.API.Models;

namespace UiPath.UIAutomationNext.API.Enums
{
    /// <summary>How an open request ended.</summary>
    public enum OpenOperationStatusCode
    {
        Success,
        OperationCancelled,
        Error,
        UnexpectedError
    }

    /// <summary>How a paste request ended.</summary>
    public enum PasteOperationStatusCode
    {
        Success,
        OperationCancelled,
        NodeNotFound,
        SourceError,
        DestinationSchemaIsEmpty,
        UnexpectedOperationResult,
        UnexpectedError,
        Error
    }
}

namespace UiPath.UIAutomationNext.API.Contracts
{
    /// <summary>A request that the studio sends to the clipboard program.</summary>
    public interface IClipboardAIRequestPayload
    {
        string RequestType { get; }
    }

    /// <summary>The clipboard program's answer to a request.</summary>
    public interface IClipboardAIResponse
    {
        string StatusMessage { get; }
    }

    /// <summary>What a source is given as: a serialized schema, a file, base64 content or text.</summary>
    public interface ISchemaDataPayload
    {
    }

    /// <summary>The server end of a channel: takes requests and answers them.</summary>
    public interface ICommunicationChannelServer<TRequest>
    {
        /// <summary>The next request; with <paramref name="awaitsResponse"/>, its connection waits for <see cref="SendResponse"/>.</summary>
        Task<TRequest> GetRequest(bool awaitsResponse, CancellationToken token);

        Task SendResponse(object response, CancellationToken token);
    }

    /// <summary>Opens the server end of a channel.</summary>
    public interface ICommunicationChannelServerFactory
    {
        ICommunicationChannelServer<TRequest> Create<TRequest>(string pipeName, JsonConverter requestConverter);
    }
}

namespace UiPath.UIAutomationNext.API.Models
{
    /// <summary>A serialized schema.</summary>
    public class SchemaDataPayload : ISchemaDataPayload
    {
        public string SerializedSchema { get; set; }
    }

    /// <summary>A file, with the pages or sheets to read.</summary>
    public class FileSchemaDataPayload : ISchemaDataPayload
    {
        public string FilePath { get; set; }

        public string Range { get; set; }
    }

    /// <summary>Base64 content of a file type, with the pages or sheets to read.</summary>
    public class Base64SchemaDataPayload : ISchemaDataPayload
    {
        public string Base64 { get; set; }

        public FileType FileType { get; set; }

        public string Range { get; set; }
    }

    /// <summary>Plain text.</summary>
    public class TextSchemaDataPayload : ISchemaDataPayload
    {
        public string Text { get; set; }
    }

    /// <summary>The source of a request: its payload and the title shown for it.</summary>
    public class ClipboardAISourceData
    {
        public string Title { get; set; }

        [JsonProperty(TypeNameHandling = TypeNameHandling.Auto)]
        public ISchemaDataPayload Payload { get; set; }
    }

    /// <summary>A request, named by its type.</summary>
    public abstract class ClipboardAIRequestPayload : IClipboardAIRequestPayload
    {
        public string RequestType => GetType().Name;
    }

    /// <summary>Opens the clipboard program, with a source to copy from and the document project to use.</summary>
    public class OpenClipboardAIRequest : ClipboardAIRequestPayload
    {
        public ClipboardAISourceData Source { get; set; }

        public string OCRProjectId { get; set; }
    }

    /// <summary>Pastes a source into the application of a serialized node.</summary>
    public class PasteClipboardAISchemaRequest : ClipboardAIRequestPayload
    {
        public ClipboardAISourceData Source { get; set; }

        public string NodeData { get; set; }

        public PasteOperationMapperBehavior MapperBehavior { get; set; }

        public int RowIndex { get; set; }
    }

    /// <summary>Asks the studio for an access token.</summary>
    public class GetAccessTokenForClipboardAIRequest : ClipboardAIRequestPayload
    {
        public bool IsRefreshRequested { get; set; }
    }

    /// <summary>The studio's access token.</summary>
    public class GetAccessTokenForClipboardAIResponse : IClipboardAIResponse
    {
        public string AccessToken { get; set; }

        public string StatusMessage { get; set; }
    }

    /// <summary>How an open request ended.</summary>
    public class OpenClipboardAIResponse : IClipboardAIResponse
    {
        public OpenOperationStatusCode StatusCode { get; set; }

        public string StatusMessage { get; set; }
    }

    /// <summary>How a paste request ended: whether the whole schema ran, and which source went to which target.</summary>
    public class PasteClipboardAISchemaResponse : IClipboardAIResponse
    {
        public PasteOperationStatusCode StatusCode { get; set; }

        public string StatusMessage { get; set; }

        public bool IsFullSchemaExecuted { get; set; }

        public KeyValuePair<string, string>[] Mappings { get; set; } = Array.Empty<KeyValuePair<string, string>>();

        public string OperationId { get; set; }
    }
}

namespace UiPath.UIAutomationNext.API.Utils
{
    /// <summary>The JSON settings that the integration's payloads (schemas among them) are written and read with.</summary>
    public static class JsonSerializerSettingsProvider
    {
        /// <summary>Type names go with the values whose declared type is not the one they have (interfaces, bases).</summary>
        public static JsonSerializerSettings GetSerializerSettings(Type type) => new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            NullValueHandling = NullValueHandling.Ignore,
        };
    }

    /// <summary>Reads a request as the type that its RequestType names.</summary>
    public class ClipboardAIRequestConverter : JsonConverter
    {
        private static readonly Dictionary<string, Type> RequestTypes = new[]
        {
            typeof(OpenClipboardAIRequest), typeof(PasteClipboardAISchemaRequest), typeof(GetAccessTokenForClipboardAIRequest)
        }.ToDictionary(t => t.Name, StringComparer.Ordinal);

        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType) => objectType == typeof(IClipboardAIRequestPayload);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            var json = JObject.Load(reader);
            var name = json.Value<string>(nameof(IClipboardAIRequestPayload.RequestType));
            if (name is null || !RequestTypes.TryGetValue(name, out var type))
            {
                throw new JsonSerializationException($"Unknown request type '{name}'.");
            }

            return json.ToObject(type, serializer);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
    }
}

namespace UiPath.UIAutomationNext.API
{
    /// <summary>One JSON message per line on a pipe.</summary>
    internal static class ChannelMessages
    {
        public static JsonSerializerSettings Settings(JsonConverter converter)
        {
            var settings = new JsonSerializerSettings();
            if (converter != null)
            {
                settings.Converters.Add(converter);
            }

            return settings;
        }

        public static Task WriteAsync(StreamWriter writer, object message, JsonSerializerSettings settings)
            => writer.WriteLineAsync(JsonConvert.SerializeObject(message, settings));

        public static async Task<T> ReadAsync<T>(StreamReader reader, JsonSerializerSettings settings)
        {
            var line = await reader.ReadLineAsync();
            return line is null ? default : JsonConvert.DeserializeObject<T>(line, settings);
        }
    }

    /// <summary>The client end of a channel: sends a request and reads the answer, where the server gives one.</summary>
    public class CommunicationChannelClient
    {
        private readonly string _pipeName;

        public CommunicationChannelClient(string pipeName)
        {
            _pipeName = pipeName ?? throw new ArgumentNullException(nameof(pipeName));
        }

        public async Task<TResponse> ProcessRequest<TResponse>(object request, CancellationToken token)
        {
            using var pipe = new NamedPipeClientStream(".", _pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
            await pipe.ConnectAsync(token);
            var settings = ChannelMessages.Settings(null);
            using var reader = new StreamReader(pipe);
            using var writer = new StreamWriter(pipe) { AutoFlush = true };
            await ChannelMessages.WriteAsync(writer, request, settings);
            token.ThrowIfCancellationRequested();
            return await ChannelMessages.ReadAsync<TResponse>(reader, settings);
        }
    }

    /// <summary>The server end of a channel, on a named pipe; one connection per request.</summary>
    public class CommunicationChannelServer<TRequest> : ICommunicationChannelServer<TRequest>
    {
        private readonly string _pipeName;
        private readonly JsonSerializerSettings _settings;
        private NamedPipeServerStream _pending;

        public CommunicationChannelServer(string pipeName, JsonConverter requestConverter)
        {
            _pipeName = pipeName ?? throw new ArgumentNullException(nameof(pipeName));
            _settings = ChannelMessages.Settings(requestConverter);
        }

        public async Task<TRequest> GetRequest(bool awaitsResponse, CancellationToken token)
        {
            var pipe = new NamedPipeServerStream(_pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            try
            {
                await pipe.WaitForConnectionAsync(token);
                var reader = new StreamReader(pipe);
                var request = await ChannelMessages.ReadAsync<TRequest>(reader, _settings);
                if (awaitsResponse)
                {
                    _pending = pipe;
                    pipe = null;
                }

                return request;
            }
            finally
            {
                pipe?.Dispose();
            }
        }

        public async Task SendResponse(object response, CancellationToken token)
        {
            var pipe = _pending;
            _pending = null;
            if (pipe is null)
            {
                throw new InvalidOperationException("No request waits for a response.");
            }

            using (pipe)
            {
                var writer = new StreamWriter(pipe) { AutoFlush = true };
                await ChannelMessages.WriteAsync(writer, response, _settings);
            }
        }
    }

    /// <summary>Opens server ends on named pipes.</summary>
    public class CommunicationChannelServerFactory : ICommunicationChannelServerFactory
    {
        public ICommunicationChannelServer<TRequest> Create<TRequest>(string pipeName, JsonConverter requestConverter)
            => new CommunicationChannelServer<TRequest>(pipeName, requestConverter);
    }
}
