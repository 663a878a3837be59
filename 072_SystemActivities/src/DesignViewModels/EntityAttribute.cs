/*
 * Describes one attribute application in serializable form: a reference to the attribute type plus
 * its constructor and named argument values. The constructor accepts only CLR types derived from
 * Attribute. The init accessors validate the argument lists and turn null into an empty list.
 * Equality compares the type, then both argument lists in order, element by element.
 */
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

namespace System.Activities.DesignViewModels;

public sealed class EntityAttribute : IEquatable<EntityAttribute>
{
	/// <summary>
	/// On output, the default value of this field is skipped.
	/// </summary>
	[JsonProperty("Type", DefaultValueHandling = DefaultValueHandling.Ignore)]
	private readonly EntityTypeReference _type;

	[JsonIgnore]
	public EntityTypeReference Type => _type;

	/// <summary>
	/// Both argument lists start as empty arrays, so readers never see null.
	/// </summary>
	private readonly IReadOnlyList<EntityAttributeArgumentValue> _constructorArguments = Array.Empty<EntityAttributeArgumentValue>();

	private readonly IReadOnlyList<EntityAttributeNamedArgumentValue> _namedArguments = Array.Empty<EntityAttributeNamedArgumentValue>();

	[JsonConstructor]
	private EntityAttribute()
	{
	}

	/// <summary>
	/// Throws ArgumentNullException for null and ArgumentException for a non-attribute type before
	/// any reference is built.
	/// </summary>
	public EntityAttribute(Type clrType)
	{
		ValidateAttributeType(clrType);
		_type = new EntityTypeReference(clrType);
	}

	private static void ValidateAttributeType(Type clrType)
	{
		if (clrType == null)
		{
			throw new ArgumentNullException(nameof(clrType));
		}

		if (!typeof(Attribute).IsAssignableFrom(clrType))
		{
			throw new ArgumentException($"{clrType} is not an attribute type", nameof(clrType));
		}
	}

	public IReadOnlyList<EntityAttributeArgumentValue> ConstructorArguments
	{
		get => _constructorArguments;
		init
		{
			ValidateConstructorArguments(value);
			// Validation runs before assignment, so a list with a null entry is never stored.
			_constructorArguments = value ?? Array.Empty<EntityAttributeArgumentValue>();
		}
	}

	private static void ValidateConstructorArguments(IReadOnlyList<EntityAttributeArgumentValue> arguments)
	{
		if (arguments == null)
		{
			return;
		}

		foreach (var arg in arguments)
		{
			if (arg == null)
			{
				throw new ArgumentException("ConstructorArgument cannot be null", nameof(arguments));
			}
		}
	}

	public IReadOnlyList<EntityAttributeNamedArgumentValue> NamedArguments
	{
		get => _namedArguments;
		init
		{
			ValidateNamedArguments(value);
			_namedArguments = value ?? Array.Empty<EntityAttributeNamedArgumentValue>();
		}
	}

	private static void ValidateNamedArguments(IReadOnlyList<EntityAttributeNamedArgumentValue> arguments)
	{
		if (arguments == null)
		{
			return;
		}

		// Names must be non-empty and unique; two entries with the same name throw on the second.
		var names = new HashSet<string>();
		foreach (var arg in arguments)
		{
			if (arg == null)
			{
				throw new ArgumentException("Named argument cannot be null", nameof(arguments));
			}

			if (string.IsNullOrEmpty(arg.Name))
			{
				throw new ArgumentException("Named argument Name cannot be null or empty");
			}

			if (!names.Add(arg.Name))
			{
				throw new ArgumentException("Duplicated named argument Name: `" + arg.Name + "`");
			}
		}
	}

	public override string ToString() => $"Attribute: {Type}";

	public bool Equals(EntityAttribute? other)
	{
		// The argument lists compare in order, so the same arguments in another order count as
		// unequal.
		return _type == other._type
			&& _constructorArguments.SequenceEqual(other._constructorArguments)
			&& _namedArguments.SequenceEqual(other.NamedArguments);
	}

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

		return Equals((EntityAttribute?)obj);
	}

	bool IEquatable<EntityAttribute>.Equals(EntityAttribute? other) => Equals(other);

	/// <summary>
	/// The hash mixes the type and every argument in list order, which matches the order-sensitive
	/// Equals.
	/// </summary>
	public override int GetHashCode()
	{
		var hashCode = new HashCode();
		hashCode.Add(_type);
		foreach (var a in _constructorArguments)
		{
			hashCode.Add(a);
		}

		foreach (var na in _namedArguments)
		{
			hashCode.Add(na);
		}

		return hashCode.ToHashCode();
	}

	/// <summary>
	/// Routes through the static object.Equals, which handles nulls before calling the override.
	/// </summary>
	public static bool operator ==(EntityAttribute? left, EntityAttribute? right) => Equals(left, right);
	public static bool operator !=(EntityAttribute? left, EntityAttribute? right) => !Equals(left, right);
}
