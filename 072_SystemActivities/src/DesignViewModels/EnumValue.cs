/*
 * A named enum value whose Value may only be an int or null, with value equality on Name and
 * Value. For JSON, the object Value is ignored and a private string carries it instead.
 * OnSerializing writes Value's text into that field, and OnDeserialized parses it back to an int,
 * so a round trip always yields an int.
 */
namespace System.Activities.DesignViewModels;

using Newtonsoft.Json;
using System.Runtime.Serialization;

public class EnumValue
{
    private object _value;

    public string Name { get; init; }

    /// <summary>
    /// Omitted from JSON while null, so a null Value stays null after reading.
    /// </summary>
    [JsonProperty(PropertyName = "Value", DefaultValueHandling = DefaultValueHandling.Ignore)]
    private string _serializedValue;

    [JsonIgnore]
    public object Value
    {
        get => _value;
        init
        {
            ValidateValue(value);
            _value = value;
        }
    }

    private static void ValidateValue(object value)
    {
        switch (value)
        {
            case null:
            case int _:
                break;
            default:
                // Any other type, such as a long or a string, is rejected at init time.
                throw new NotSupportedException($"{nameof(EnumValue)} value type not supported: {value.GetType()}");
        }
    }

    public override bool Equals(object obj)
    {
        if (obj is null)
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        return obj is EnumValue other && Equals(other);
    }

    public bool Equals(EnumValue other)
    {
        if (other is null)
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // object.Equals compares boxed ints by value, so two separately boxed 5s are equal.
        return Name == other.Name && Equals(_value, other._value);
    }

    public static bool operator ==(EnumValue left, EnumValue right) => Equals(left, right);

    public static bool operator !=(EnumValue left, EnumValue right) => !Equals(left, right);

    [OnSerializing]
    internal void OnSerializing(StreamingContext context) => _serializedValue = _value?.ToString();

    [System.Runtime.Serialization.OnDeserialized]
    internal void OnDeserialized(StreamingContext context)
    {
        if (_serializedValue is not null)
        {
            _value = int.Parse(_serializedValue);
        }
    }

    public override int GetHashCode() => HashCode.Combine(Name, _value);
}
