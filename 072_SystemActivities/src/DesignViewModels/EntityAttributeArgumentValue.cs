/*
 * Wraps one attribute argument value so it can round-trip through Newtonsoft.Json. The constructor
 * accepts only primitives, strings, enums, Type objects and one-dimensional arrays of these. It
 * stores a Type as an EntityTypeReference and records the value's runtime type in Type. Before
 * writing, OnSerializing turns the value into JSON text. After reading, OnDeserialized sets up a
 * Lazy that decodes that text against Type on first use. The readers unwrap type references, and
 * equality compares JSON text.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

using Newtonsoft.Json;

namespace System.Activities.DesignViewModels;

public sealed class EntityAttributeArgumentValue : IEquatable<EntityAttributeArgumentValue>
{
	[JsonProperty("Value", DefaultValueHandling = DefaultValueHandling.Ignore)]
	private string? _serializedValue;
	/// <summary>
	/// Set only by the public constructor; instances read from JSON leave it null and use
	/// _lazyValue.
	/// </summary>
	private readonly object? _value;
	/// <summary>
	/// Non-null only after OnDeserialized, and every reader prefers it over _value.
	/// </summary>
	private Lazy<object>? _lazyValue;

	[JsonIgnore]
	public object? Value
	{
		get
		{
			// Type references are stored wrapped, so callers get back the System.Type they passed
			// in.
			var value = _lazyValue?.Value ?? _value;
			return value is EntityTypeReference typeReference ? typeReference.ClrType : value;
		}
	}

	/// <summary>
	/// Tries to guess assembly name from the argument value, without loading new assemblies.
	/// Only works if value is given explicitly as .NET type instance with known assembly.
	/// </summary>
	public bool TryGetAssemblyNameWithoutLoading(out string? assemblyName)
	{
		assemblyName = null;

		// Reading _lazyValue here forces any pending JSON decoding.
		var value = _lazyValue?.Value ?? _value;
		if (value is EntityTypeReference typeReference)
		{
			return typeReference.TryGetAssemblyNameWithoutLoading(out assemblyName);
		}

		if (value == null)
		{
			// Assembly can't be retrieved from value
			return false;
		}

		// Any other value reports the assembly of its runtime type, for example the core library
		// for an int.
		assemblyName = value.GetType().Assembly.GetName().Name;
		return true;
	}

	/// <summary>
	/// Tries to get the value object deserializing destination type if needed.
	/// </summary>
	public bool TryResolveValue(out object? value)
	{
		value = null;

		var argValue = _lazyValue?.Value ?? _value;
		if (argValue is EntityTypeReference typeReference)
		{
			// Returns false when the referenced type cannot be resolved, leaving value null.
			if (typeReference.TryGetClrType(out var argType))
			{
				value = argType;
				return true;
			}

			return false;
		}

		// Values that are not type references, including null, always succeed.
		value = argValue;
		return true;
	}

	[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
	public EntityTypeReference? Type { get; private set; } = DefaultTypeReference;

	[JsonConstructor]
	private EntityAttributeArgumentValue()
	{
	}

	public EntityAttributeArgumentValue(object? value)
	{
		CheckValue(value);
		_value = value;
		if (_value is Type clrType)
		{
			_value = new EntityTypeReference(clrType);
		}
		// After the conversion above, typeof(string) records EntityTypeReference as its type,
		// while 5 records Int32.
		Type = _value == null ? null : new EntityTypeReference(_value.GetType());
	}

	private static void CheckValue(object? value)
	{
		if (value == null)
		{
			return;
		}

		CheckType(value);
	}

	private static void CheckType(object? value)
	{
		if (value == null)
		{
			return;
		}

		var type = value.GetType();
		// Any enum passes, whatever assembly defines it.
		if (type.IsEnum)
		{
			// Enum type not from mscorlib, just return
			return;
		}

		// For example, int[] {1, 2} passes because each element is checked, while an int[,] throws
		// on rank.
		if (type.IsArray)
		{
			if (type.GetArrayRank() != 1)
			{
				throw new ArgumentException("Unsupported positional or named parameter type", nameof(value));
			}

			CheckType(type.GetElementType());
			foreach (var i in (IEnumerable)value)
			{
				CheckValue(i);
			}

			return;
		}

		if (SupportedTypes.Contains(type))
		{
			return;
		}

		// Any System.Type instance is allowed, including the runtime's own Type subclasses.
		if (typeof(Type).IsAssignableFrom(type))
		{
			return;
		}

		// For other types we can't guarantee restore proper assembly on Load, so just drop support for them for now
		throw new ArgumentException("Unsupported positional or named parameter type", nameof(value));
	}

	public override string? ToString() => _serializedValue ?? _value?.ToString();

	private static string? GetSerializedValue(object? value)
	{
		if (value == null)
		{
			return null;
		}

		// Serializes against the value's runtime type with the shared settings below.
		return JsonConvert.SerializeObject(value, value.GetType(), Settings);
	}

	private static readonly JsonSerializerSettings Settings = new()
	{
		TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple,
		TypeNameHandling = TypeNameHandling.None,
		Formatting = Formatting.Indented
	};

	private static readonly EntityTypeReference DefaultTypeReference = new(typeof(object));

	private static readonly IReadOnlySet<Type> SupportedTypes = new HashSet<Type>
	{
		typeof(bool),
		typeof(byte),
		typeof(char),
		typeof(double),
		typeof(float),
		typeof(int),
		typeof(long),
		typeof(sbyte),
		typeof(short),
		typeof(string),
		typeof(uint),
		typeof(ulong),
		typeof(ushort),
		typeof(object),
	};

	[OnSerializing]
	private void OnSerializing(StreamingContext _)
	{
		if (_value == null)
		{
			// Default value
			return;
		}

		if (_serializedValue != null)
		{
			// Loaded from serialized value
			return;
		}

		// Serialize value after OnSerialized event could update it
		_serializedValue = GetSerializedValue(_value);
	}

	[OnDeserialized]
	private void OnDeserialized(StreamingContext _)
	{
		// Null or empty text means the value was null, so it stays null.
		if (string.IsNullOrEmpty(_serializedValue))
		{
			// Default value
			return;
		}

		// Decoding waits until the value is first read, and then uses Type's CLR type as the
		// target.
		_lazyValue = new Lazy<object>(() => JsonConvert.DeserializeObject(_serializedValue, Type!.ClrType, Settings)!);
		Type = EntityTypeReference.CreateDeserializationClone(Type!);
	}

	private bool Equals(EntityAttributeArgumentValue other)
	{
		// Serialized values comparing allows avoid equality check by values for complex arguments
		return GetValueToCompare() == other.GetValueToCompare();
	}

	/// <summary>
	/// Constructed instances serialize _value now, while deserialized ones reuse the stored text,
	/// so 5 and a deserialized "5" compare equal.
	/// </summary>
	private string? GetValueToCompare() => _lazyValue == null ? GetSerializedValue(_value) : _serializedValue;

	public override bool Equals(object? obj)
	{
		if (obj == null)
		{
			return false;
		}

		if (ReferenceEquals(this, obj))
		{
			return true;
		}

		if (obj.GetType() != GetType())
		{
			return false;
		}

		return Equals((EntityAttributeArgumentValue?)obj);
	}

	bool IEquatable<EntityAttributeArgumentValue>.Equals(EntityAttributeArgumentValue? other) => Equals(other);

	public override int GetHashCode() => Value?.GetHashCode() ?? 0;

	public static bool operator ==(EntityAttributeArgumentValue? left, EntityAttributeArgumentValue? right) => Equals(left, right);
	public static bool operator !=(EntityAttributeArgumentValue? left, EntityAttributeArgumentValue? right) => !Equals(left, right);

	/// <summary>
	/// Copies the JSON text and type, then runs the deserialization step so the copy decodes its
	/// own value separately from the source.
	/// </summary>
	internal static EntityAttributeArgumentValue CreateDeserializationClone(EntityAttributeArgumentValue source)
	{
		var argument = new EntityAttributeArgumentValue
		{
			_serializedValue = source._serializedValue,
			Type = source.Type,
		};

		// _serializedValue set, OnDeserialized logic emulation is enough
		argument.OnDeserialized(default);

		return argument;
	}
}
