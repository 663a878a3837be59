/*
 * Holds entity type definitions keyed by name together with string metadata, and Newtonsoft.Json
 * writes and reads it through the private fields. Constructors reject duplicate names, and
 * WithAdditionalMetadata builds a new bundle instead of changing this one. TryResolveType looks
 * definitions up by name, and equality ignores the order of both types and metadata.
 */
using System.Activities.ViewModels.Attributes;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

namespace System.Activities.DesignViewModels;

[SystemTextJsonForbidden]
public sealed class EntitiesBundle : IEquatable<EntitiesBundle>
{
	/// <summary>
	/// The private setter lets the JSON reader restore a stored version, and new bundles start at
	/// 1.
	/// </summary>
	[JsonProperty]
	internal int Version { get; private set; } = 1;

	[JsonProperty("Types")]
	private readonly Dictionary<string, EntityType> _types = new();

	[JsonProperty("Metadata")]
	private readonly Dictionary<string, string> _metadata = new();

	/// <summary>
	/// The JSON reader uses this to create the object and fill the private fields.
	/// </summary>
	[JsonConstructor]
	private EntitiesBundle()
	{
	}

	public EntitiesBundle(IEnumerable<EntityType> typeDefinitions)
	{
		foreach (var d in typeDefinitions)
		{
			// A repeated name throws instead of quietly replacing the earlier definition.
			if (_types.ContainsKey(d.Name))
			{
				throw new ArgumentException("Duplicate metadata: " + d.Name);
			}
			_types[d.Name] = d;
		}
	}

	public EntitiesBundle(IEnumerable<EntityType> typeDefinitions, IDictionary<string, string>? metadata) : this(typeDefinitions)
	{
		if (metadata == null)
		{
			return;
		}

		// Copies the caller's dictionary, so later changes to it do not reach the bundle.
		_metadata = new Dictionary<string, string>(metadata);
	}

	internal EntitiesBundle WithAdditionalMetadata(IDictionary<string, string>? additional)
	{
		if (additional == null)
		{
			return this;
		}

		// Later keys win: existing {a:1} plus {a:2, b:3} gives {a:2, b:3}, and this bundle stays
		// unchanged.
		var metadata = new Dictionary<string, string>(_metadata);
		foreach (var (k, v) in additional)
		{
			metadata[k] = v;
		}
		return new EntitiesBundle(_types.Values, metadata);
	}

	[JsonIgnore]
	public IEnumerable<EntityType> Types => _types.Values;

	[JsonIgnore]
	public IReadOnlyDictionary<string, string> Metadata => _metadata;

	/// <summary>
	/// Follows the Newtonsoft.Json ShouldSerialize convention, so empty metadata is left out of the
	/// output.
	/// </summary>
	public bool ShouldSerializeMetadata() => _metadata != null && _metadata.Count > 0;

	public bool TryResolveType(string name, out EntityType? result) => _types.TryGetValue(name, out result);

	private bool Equals(EntitiesBundle other)
	{
		// Types compare as sets, so order and repeats don't matter; metadata is sorted by key and
		// then compared pair by pair.
		bool TypesEquals() => _types.Values.ToHashSet().SetEquals(other._types.Values.ToHashSet());
		bool MetadataEquals() =>
			_metadata.Count == other._metadata.Count &&
			_metadata.OrderBy(kv => kv.Key).SequenceEqual(other._metadata.OrderBy(kv => kv.Key));

		return TypesEquals() && MetadataEquals();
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

		return Equals((EntitiesBundle)obj);
	}

	public override int GetHashCode()
	{
		var hashCode = new HashCode();
		foreach (var t in Types)
		{
			hashCode.Add(t);
		}

		foreach (var m in Metadata)
		{
			hashCode.Add(m.Key);
			hashCode.Add(m.Value);
		}

		return hashCode.ToHashCode();
	}

	bool IEquatable<EntitiesBundle>.Equals(EntitiesBundle? other) => Equals(other);

	/// <summary>
	/// The static object.Equals handles null operands first, then calls the Equals(object)
	/// override.
	/// </summary>
	public static bool operator ==(EntitiesBundle left, EntitiesBundle right) => Equals(left, right);
	public static bool operator !=(EntitiesBundle left, EntitiesBundle right) => !Equals(left, right);
}
