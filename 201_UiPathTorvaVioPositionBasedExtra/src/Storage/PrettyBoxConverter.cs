using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.DocumentProcessing.Contracts;

namespace UiPath.TorvaVio.PositionBasedExtraction.Storage
{
    /// <summary>
    /// Writes a box of the stored templates as one short object of its top, left, width and
    /// height rounded to two decimals, so the template files stay readable, and reads it back.
    /// </summary>
    internal class PrettyBoxConverter : JsonConverter
    {
        private const int Decimals = 2;

        public override bool CanConvert(Type objectType) => objectType == typeof(Box);

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (!(value is Box box))
            {
                writer.WriteNull();
                return;
            }

            writer.WriteStartObject();
            writer.WritePropertyName(nameof(Box.Top));
            writer.WriteValue(Math.Round(box.Top, Decimals));
            writer.WritePropertyName(nameof(Box.Left));
            writer.WriteValue(Math.Round(box.Left, Decimals));
            writer.WritePropertyName(nameof(Box.Width));
            writer.WriteValue(Math.Round(box.Width, Decimals));
            writer.WritePropertyName(nameof(Box.Height));
            writer.WriteValue(Math.Round(box.Height, Decimals));
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            var box = JObject.Load(reader);
            return Box.CreateUnchecked(
                (double?)box[nameof(Box.Top)] ?? 0,
                (double?)box[nameof(Box.Left)] ?? 0,
                (double?)box[nameof(Box.Width)] ?? 0,
                (double?)box[nameof(Box.Height)] ?? 0);
        }
    }
}
