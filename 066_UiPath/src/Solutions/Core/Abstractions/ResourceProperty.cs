/*
 * Holds one named resource property whose value is kept as a JsonElement. Values that are not
 * already JSON go through the replaceable ToJsonElement delegate. TryGetValue reads the element
 * according to a ResourceType, and the reference helpers build on it to pull out one or many
 * ReferencePropertyValue items. Equality compares the name and the raw JSON text.
 */
using System.Text.Json;
using UiPath.Solutions.Core.Abstractions.Domain.ValueObjects;

namespace UiPath.Solutions.Core.Abstractions;

public class ResourceProperty : IEquatable<ResourceProperty>
{
    public ResourceProperty(string name, JsonElement value)
    {
        this.Property = name;
        this.Value = value;
    }

    /// <summary>
    /// Any non-JsonElement value is converted by the static ToJsonElement delegate as it stands
    /// when this constructor runs.
    /// </summary>
    public ResourceProperty(string name, object value)
    {
        this.Property = name;
        this.Value = ToJsonElement(value);
    }

    public ResourceProperty(ResourceProperty prop) : this(prop.Property, prop.Value)
    {
    }

    public String Property { get; }

    /// <summary>
    /// Value can be replaced after construction, while Property is fixed.
    /// </summary>
    public JsonElement Value { get; set; }

    /// <summary>
    /// A string counts only when it is non-empty. Every other kind except JSON null counts, so
    /// false, 0 and [] all have a value.
    /// </summary>
    public bool HasValue => this.Value.ValueKind == JsonValueKind.String
            ? !string.IsNullOrEmpty(this.Value.GetString())
            : this.Value.ValueKind != JsonValueKind.Null;

    /// <summary>
    /// The converter is public and settable, and replacing it changes conversion for every later
    /// construction in the process. Null maps to the shared JSON null element, an existing element
    /// is reused, and anything else is serialized with the default serializer options.
    /// </summary>
    public static Func<object, JsonElement> ToJsonElement { get; set; } = value =>
    {
        return value switch
        {
            null => JsonElementConstants.Null,
            JsonElement element => element,
            _ => JsonSerializer.SerializeToElement(value)
        };
    };

    /// <summary>
    /// The method returns whether the JSON kind fits the requested type. Its output is not always
    /// null on failure. For the string-like types an empty string returns true with a null value.
    /// For the numeric types a number that does not fit still leaves the default 0, so 3000000000
    /// read as IntType returns false and 0. The object and tags types always output the raw JSON
    /// text. A type that is not listed returns false.
    /// </summary>
    public bool TryGetValue(ResourceType type, out object value, ResourceType? arrayResourceType = null, ChoiceType? choiceType = null)
    {
        var isValueParsed = false;
        value = null;

        switch (type)
        {
            case ResourceType.StringType:
            case ResourceType.EnumType:
            case ResourceType.DateTimeType:
            case ResourceType.SecretType:
            case ResourceType.MultiselectType:
            case ResourceType.InfoType:
            case ResourceType.FileReferenceType:
                isValueParsed = this.IsString();
                value = isValueParsed && !string.IsNullOrEmpty(this.Value.GetString())
                    ? this.Value.GetString()
                    : null;
                break;
            case ResourceType.IntType:
            case ResourceType.LongType:
            case ResourceType.FloatType:
            case ResourceType.DoubleType:
                isValueParsed = this.Value.ValueKind == JsonValueKind.Number;
                if (isValueParsed)
                {
                    switch (type)
                    {
                        case ResourceType.IntType:
                            isValueParsed = this.Value.TryGetInt32(out var intResult);
                            value = intResult;
                            break;
                        case ResourceType.LongType:
                            isValueParsed = this.Value.TryGetInt64(out var longResult);
                            value = longResult;
                            break;
                        case ResourceType.FloatType:
                            isValueParsed = this.Value.TryGetSingle(out var floatResult);
                            value = floatResult;
                            break;
                        case ResourceType.DoubleType:
                            isValueParsed = this.Value.TryGetDouble(out var doubleResult);
                            value = doubleResult;
                            break;
                    }
                }
                break;
            case ResourceType.ChoicesType:
                // Any non-null choiceType is accepted. Only BooleanType reads a value, so other
                // choice types return true with a null value.
                isValueParsed = choiceType is not null;
                if (isValueParsed && choiceType is ChoiceType.BooleanType)
                {
                    isValueParsed = this.IsBoolean();
                    value = isValueParsed ? this.Value.GetBoolean() : null;
                }
                break;
            case ResourceType.BooleanType:
                isValueParsed = this.IsBoolean();
                value = isValueParsed ? this.Value.GetBoolean() : null;
                break;
            case ResourceType.ReferenceType:
                // Deserialization errors are swallowed and reported as a false return.
                try
                {
                    value = JsonSerializer.Deserialize<ReferencePropertyValue>(this.Value, AppJsonSerializerOptions.Default);
                    isValueParsed = true;
                }
                catch { }
                break;
            case ResourceType.ObjectType:
                isValueParsed = this.Value.ValueKind == JsonValueKind.Object;
                value = this.Value.GetRawText();
                break;
            case ResourceType.ArrayType:
                if (this.Value.ValueKind == JsonValueKind.Array)
                {
                    // Only arrays of references are deserialized. Any other element type yields
                    // the array's raw JSON text.
                    if (arrayResourceType == ResourceType.ReferenceType)
                    {
                        try
                        {
                            value = JsonSerializer.Deserialize<List<ReferencePropertyValue>>(this.Value, AppJsonSerializerOptions.Default);
                            isValueParsed = true;
                        }
                        catch { }
                    }
                    else
                    {
                        isValueParsed = true;
                        value = this.Value.GetRawText();
                    }
                }
                break;
            case ResourceType.TagsType:
                isValueParsed = this.Value.ValueKind == JsonValueKind.Array;
                value = this.Value.GetRawText();
                break;
        }

        return isValueParsed;
    }

    public ReferencePropertyValue? AsSingleReferenceProperty()
    {
        // Returns null when the element does not deserialize as a reference.
        return this.TryGetValue(ResourceType.ReferenceType, out var value) ? value as ReferencePropertyValue : null;
    }

    public List<ReferencePropertyValue> AsListOfReferenceProperties()
    {
        // Gives an empty list, never null, on failure or when deserialization produces null.
        return this.TryGetValue(ResourceType.ArrayType, out var value, arrayResourceType: ResourceType.ReferenceType) ? (value as List<ReferencePropertyValue>) ?? [] : [];
    }

    public bool IsBoolean() => this.Value.ValueKind is JsonValueKind.True or JsonValueKind.False;

    /// <summary>
    /// An array is read as a list and anything else as a single reference. So one JSON object gives
    /// a one-element list, and a plain string gives an empty list.
    /// </summary>
    public List<ReferencePropertyValue> GetReferences()
    {
        if (this.Value.ValueKind == JsonValueKind.Array)
            return this.AsListOfReferenceProperties();
        var reference = this.AsSingleReferenceProperty();
        return reference != null ? [reference] : [];
    }

    public bool IsString() => this.Value.ValueKind == JsonValueKind.String;

    public bool HasNumericType() => this.Value.ValueKind == JsonValueKind.Number;

    /// <summary>
    /// The property name is compared case-sensitively. Values are compared by raw text, so
    /// formatting matters: {"a":1} and { "a": 1 } differ.
    /// </summary>
    public bool Equals(ResourceProperty? other)
    {
        if (other == null)
            return false;

        if (this.Property != other.Property)
            return false;

        // Undefined elements are compared only by kind, because GetRawText cannot read an
        // Undefined element.
        if (this.Value.ValueKind == JsonValueKind.Undefined || other.Value.ValueKind == JsonValueKind.Undefined)
            return this.Value.ValueKind == other.Value.ValueKind;

        return this.Value.GetRawText() == other.Value.GetRawText();
    }

    public override bool Equals(object? obj) => this.Equals(obj as ResourceProperty);

    /// <summary>
    /// An Undefined value hashes as 0, which keeps the hash in line with the Equals rule above.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(
        this.Property.GetHashCode(),
        this.Value.ValueKind == JsonValueKind.Undefined ? 0 : this.Value.GetRawText().GetHashCode());
}
