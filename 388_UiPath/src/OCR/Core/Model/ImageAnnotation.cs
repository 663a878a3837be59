using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace UiPath.OCR.Core.Model
{
    // The JSON shapes of the text-detection service: a batch of image requests, answered by a
    // batch of responses holding text annotations.

    public class RepeatedField<T> : List<T>
    {
    }

    /// <summary>Bytes that travel as a base64 string.</summary>
    [JsonConverter(typeof(ByteStringConverter))]
    public sealed class ByteString
    {
        private readonly byte[] _bytes;

        private ByteString(byte[] bytes)
        {
            _bytes = bytes;
        }

        public static ByteString FromBase64(string base64) => new ByteString(Convert.FromBase64String(base64));

        public string ToBase64() => Convert.ToBase64String(_bytes);

        private sealed class ByteStringConverter : JsonConverter<ByteString>
        {
            public override void WriteJson(JsonWriter writer, ByteString value, JsonSerializer serializer) => writer.WriteValue(value.ToBase64());

            public override ByteString ReadJson(JsonReader reader, System.Type objectType, ByteString existingValue, bool hasExistingValue, JsonSerializer serializer)
                => reader.Value == null ? null : FromBase64((string)reader.Value);
        }
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum Type
    {
        [EnumMember(Value = "TYPE_UNSPECIFIED")] Unspecified,
        [EnumMember(Value = "TEXT_DETECTION")] TextDetection,
    }

    public class Image
    {
        [JsonProperty("content")] public ByteString Content { get; set; }
    }

    public class Feature
    {
        [JsonProperty("type")] public Type Type { get; set; }
    }

    public class ImageContext
    {
        [JsonProperty("languageHints")] public RepeatedField<string> LanguageHints { get; set; }
    }

    public class AnnotateImageRequest
    {
        [JsonProperty("image")] public Image Image { get; set; }
        [JsonProperty("features")] public RepeatedField<Feature> Features { get; set; }
        [JsonProperty("imageContext", NullValueHandling = NullValueHandling.Ignore)] public ImageContext ImageContext { get; set; }
    }

    public class BatchAnnotateImagesRequest
    {
        [JsonProperty("requests")] public RepeatedField<AnnotateImageRequest> Requests { get; set; }
    }

    public class Vertex
    {
        [JsonProperty("x")] public int X { get; set; }
        [JsonProperty("y")] public int Y { get; set; }
    }

    public class BoundingPoly
    {
        [JsonProperty("vertices")] public RepeatedField<Vertex> Vertices { get; set; }
    }

    public class EntityAnnotation
    {
        [JsonProperty("locale")] public string Locale { get; set; }
        [JsonProperty("description")] public string Description { get; set; }
        [JsonProperty("confidence")] public float Confidence { get; set; }
        [JsonProperty("boundingPoly")] public BoundingPoly BoundingPoly { get; set; }
    }

    public class Status
    {
        [JsonProperty("code")] public int Code { get; set; }
        [JsonProperty("message")] public string Message { get; set; }
    }

    public class AnnotateImageResponse
    {
        /// <summary>Empty, never null, when the service found no text.</summary>
        [JsonProperty("textAnnotations")] public RepeatedField<EntityAnnotation> TextAnnotations { get; set; } = new RepeatedField<EntityAnnotation>();
        [JsonProperty("error")] public Status Error { get; set; }
    }

    public class BatchAnnotateImagesResponse
    {
        [JsonProperty("responses")] public RepeatedField<AnnotateImageResponse> Responses { get; set; }
    }
}
