/*
 * Converts a TypedBagContainer to and from a JSON array of objects with Key, Type and Value
 * properties. WriteJson walks the bag and emits one object per entry. ReadJson walks the array and
 * hands each object to ReadBagEntry, which resolves the type name back to a Type and stores the
 * value through the container's generic Set, obtained by reflection. The type handling chosen at
 * construction must match on both sides: OnlyDecorated writes and reads names of types carrying
 * TypedBagJsonSerializedAttribute, while All writes assembly-qualified names and resolves them
 * with Type.GetType.
 */
using System.Reflection;
using Newtonsoft.Json;
using UiPath.UIAutomationNext.Logger;

namespace UiPath.Semantic.Activities.Collection;

/// <summary>
/// Represents the typed bag JSON type handling.
/// <remarks>'JsonSerializerSettings.TypeNameHandling' does not work with our Typed bag container. It requests
/// a parameterless constructor.</remarks>
/// </summary>
internal class JsonTypedBagConverter : JsonConverter<TypedBagContainer>
{
    private readonly JsonTypedBagConverterTypeHandling _typeHandling;

    public JsonTypedBagConverter(JsonTypedBagConverterTypeHandling typeHandling = JsonTypedBagConverterTypeHandling.OnlyDecorated)
    {
        _typeHandling = typeHandling;
    }

    /// <inheritdoc/>
    public override TypedBagContainer ReadJson(
        JsonReader reader,
        Type objectType,
        TypedBagContainer existingValue,
        bool hasExistingValue,
        JsonSerializer serializer)
    {
        // Deserializing into an existing container merges entries into it, and read entries
        // replace same-key ones because Set is invoked with replace true.
        existingValue = existingValue ?? new TypedBagContainer();

        if (reader.TokenType == JsonToken.Null)
        {
            return existingValue;
        }

        // Nested arrays inside a Value are consumed by the serializer, so the first EndArray seen
        // here closes the outer array.
        while (reader.Read())
        {
            if (reader.TokenType == JsonToken.EndArray)
            {
                break;
            }

            if (reader.TokenType == JsonToken.StartObject)
            {
                ReadBagEntry(reader, existingValue, serializer);
            }
        }

        return existingValue;
    }

    /// <inheritdoc/>
    public override void WriteJson(JsonWriter writer, TypedBagContainer value, JsonSerializer serializer)
    {
        writer.WriteStartArray();

        foreach (var entry in value)
        {
            var typedBagEntry = entry.Value;

            var typeName = typedBagEntry.ValueType.AssemblyQualifiedName;
            // In OnlyDecorated mode undecorated entries are left out of the output, so they are
            // lost on a round trip.
            if (_typeHandling == JsonTypedBagConverterTypeHandling.OnlyDecorated)
            {
                var customAttribute = typedBagEntry.ValueType.GetCustomAttribute<TypedBagJsonSerializedAttribute>();
                if (customAttribute is null)
                {
                    continue;
                }

                // Example: a type Foo marked with the attribute and no name is written as "Foo";
                // with the name "Bar" it is written as "Bar".
                typeName = customAttribute.TypeName ?? typedBagEntry.ValueType.Name;
            }

            writer.WriteStartObject();

            writer.WritePropertyName("Key");
            writer.WriteValue(entry.Key);

            writer.WritePropertyName("Type");
            writer.WriteValue(typeName);

            writer.WritePropertyName("Value");
            serializer.Serialize(writer, typedBagEntry.GetValue());

            writer.WriteEndObject();
        }

        writer.WriteEndArray();
    }

    private void ReadBagEntry(JsonReader reader, TypedBagContainer existingValue, JsonSerializer serializer)
    {
        Type valueType = null;
        object result = null;
        string key = string.Empty;
        while (reader.Read())
        {
            if (reader.TokenType == JsonToken.EndObject)
            {
                break;
            }

            if (reader.TokenType != JsonToken.PropertyName)
            {
                continue;
            }

            var readingPropertyName = reader.Value?.ToString();

            switch (readingPropertyName)
            {
                case "Key":
                    reader.Read();
                    key = reader.Value?.ToString();
                    break;
                case "Type":
                    reader.Read();
                    var valueTypeName = reader.Value?.ToString();
                    if (string.IsNullOrWhiteSpace(valueTypeName))
                    {
                        break;
                    }

                    // The OnlyDecorated lookup compares against each decorated type's TypeName or
                    // short name, ignoring case; an unknown name yields null and the value is then
                    // skipped.
                    valueType = _typeHandling switch
                    {
                        JsonTypedBagConverterTypeHandling.All => Type.GetType(valueTypeName),
                        JsonTypedBagConverterTypeHandling.OnlyDecorated => TypedBagJsonSerializedAttribute.GetTypeByName(valueTypeName),
                        _ => throw new ArgumentOutOfRangeException()
                    };

                    if (valueType is null)
                    {
                        Log.Instance.Write(LogLevel.Warn, $"[{nameof(JsonTypedBagConverter)}] Type corresponding to '{valueTypeName}' not found.");
                    }

                    break;
                case "Value":
                    // Type must come before Value in the object. If Value is read first it is
                    // skipped, and a later Type still stores the key with a null value.
                    if (valueType is null)
                    {
                        // Skips the whole value, including any nested object or array.
                        reader.Read();
                        reader.Skip();
                        break;
                    }

                    reader.Read();
                    result = serializer.Deserialize(reader, valueType);
                    break;
                default:
                    // Unknown properties are skipped one token deep.
                    reader.Read();
                    break;
            }
        }

        // Entries with no resolvable type or a blank key are dropped without error.
        if (valueType is null || string.IsNullOrWhiteSpace(key))
        {
            return;
        }

        var method = TypedBagContainer.GetGenericSetMethod(valueType);
        _ = method?.Invoke(existingValue, new[] { key, result, true });
    }
}
