using System;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Common.JsonConverters;

/// <summary>
/// Cuts a string read from JSON to the maximum length given in the attribute, so an over-long value
/// of a migration package still loads; MaxLength then applies the same limit during validation.
/// </summary>
public class TrimPropertyValueConverter : JsonConverter
{
    private readonly int maxLength;

    public TrimPropertyValueConverter(int maxLength)
    {
        this.maxLength = maxLength;
    }

    public override bool CanWrite => false;

    public override bool CanConvert(Type objectType) => objectType == typeof(string);

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
        {
            return null;
        }

        var value = Convert.ToString(reader.Value, System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
        return value.Length > this.maxLength ? value.Substring(0, this.maxLength) : value;
    }

    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        throw new NotSupportedException();
    }
}
