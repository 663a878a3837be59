/*
 * Describes a designer entity type: its name, properties, implemented interfaces, class
 * attributes, base type, enum flag and values, and change-notification flags, all set through init
 * accessors. Properties, ImplementedInterfaces and Values start empty and turn a null initializer
 * into an empty array, so readers get an empty list instead of null. Equals compares properties
 * and interfaces as sets, attributes through their wrapper's Equals, and enum values in order.
 * GetHashCode hashes a subset of those same members. Base-type validation is skipped while
 * deserializing, which the serialization callbacks track in _deserializing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace System.Activities.DesignViewModels
{
    public sealed class EntityType : IEquatable<EntityType>
    {
        private readonly IReadOnlyList<EntityProperty> _properties = Array.Empty<EntityProperty>();
        private IReadOnlyList<EntityTypeReference> _implementedInterfaces = Array.Empty<EntityTypeReference>();
        private readonly ReadOnlyListWithValueSemantics<EntityAttribute> _attributes = ReadOnlyListWithValueSemantics<EntityAttribute>.Empty;
        private readonly EntityTypeReference _baseType;
        private bool _deserializing;
        private readonly IReadOnlyList<EnumValue> _values = Array.Empty<EnumValue>();

        /// <summary>
        /// Attributes, IsEnum and Values are left out of the hash; since Equals also compares them,
        /// equal objects still hash alike and only collisions increase.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = new HashCode();
            hashCode.Add(Name);
            hashCode.Add(GenerateChangeNotifications);
            hashCode.Add(SkipEqualityCheckForChangeNotifications);
            // Properties and interfaces are hashed independent of order and duplicates, matching
            // the set comparison in Equals.
            hashCode.Add(new ReadOnlyListWithValueSemantics<EntityProperty>(_properties));
            hashCode.Add(new ReadOnlyListWithValueSemantics<EntityTypeReference>(_implementedInterfaces));
            hashCode.Add(BaseType);
            return hashCode.ToHashCode();
        }

        public string Name { get; init; }
        public IReadOnlyList<EntityProperty> Properties
        {
            get => _properties;
            // A null initializer becomes an empty array, which Equals' ToHashSet and
            // GetRequiredProperty rely on.
            init => _properties = value ?? Array.Empty<EntityProperty>();
        }
        public IReadOnlyList<EntityTypeReference> ImplementedInterfaces
        {
            get => _implementedInterfaces;
            init => _implementedInterfaces = value ?? Array.Empty<EntityTypeReference>();
        }
        public IReadOnlyList<EntityAttribute> Attributes
        {
            get => _attributes;
            init
            {
                // Unlike BaseType, this check runs even during deserialization, since it does not
                // look at _deserializing.
                AttributeUsageHelper.Validate(value, AttributeTargets.Class);
                _attributes = new ReadOnlyListWithValueSemantics<EntityAttribute>(value);
            }
        }
        /// <summary>
        /// Newtonsoft's ShouldSerialize convention omits these lists from JSON when they are empty.
        /// </summary>
        public bool ShouldSerializeAttributes() => _attributes.Count > 0;
        public bool ShouldSerializeImplementedInterfaces() => _implementedInterfaces.Count > 0;
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool IsEnum { get; init; }
        public IReadOnlyList<EnumValue> Values
        {
            get => _values;
            init => _values = value ?? Array.Empty<EnumValue>();
        }
        public EntityTypeReference BaseType
        {
            get => _baseType;
            init
            {
                // Validates first, so a rejected base type throws before it is stored.
                ValidateBaseType(value);
                _baseType = value;
            }
        }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool GenerateChangeNotifications { get; init; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool SkipEqualityCheckForChangeNotifications { get; init; }

        private void ValidateBaseType(EntityTypeReference value)
        {
            // we don't want this validation during deserialization of this type
            if (_deserializing)
                return;

            // A missing base type, or one given only by definition name, is accepted.
            if (value == null)
                return;

            var type = value.ClrType;
            if (type == null)
                return;

            // For example, `typeof(string)` is sealed and rejected, while `typeof(object)` or an
            // abstract class is accepted.
            if (type.IsSealed)
                throw new ArgumentException("EntityType does not permit sealed types for BaseType property", nameof(value));

            if (type.IsInterface)
                throw new ArgumentException("EntityType does not permit interface types for BaseType property", nameof(value));
        }

        /// <summary>
        /// Searches the <see cref="Properties"/> collection for an item with the given <paramref name="name"/> and returns it if found
        /// </summary>
        /// <param name="name">The name of the property to return</param>
        /// <returns>The <see cref="EntityProperty"/> if found</returns>
        public EntityProperty GetRequiredProperty(string name)
        {
            // Matches names exactly and case-sensitively; if two properties share a name, the
            // first one in the list wins.
            var property = (Properties ?? Array.Empty<EntityProperty>()).FirstOrDefault(x => x.Name == name);

            if (property is null)
                throw new ArgumentException($"Property '{name}' not found in type '{Name}'");

            return property;
        }

        public override bool Equals(object? obj)
        {
            if (obj is null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // Requires the same runtime type, then defers to the typed overload.
            if (obj.GetType() != GetType())
                return false;

            return Equals((EntityType)obj);
        }

        public bool Equals(EntityType? other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Set comparison means properties [A, B] equal [B, A], and also [A, A, B], whereas
            // enum Values [X, Y] do not equal [Y, X] because SequenceEqual keeps order. Checks
            // short-circuit in the order written.
            return Name == other.Name &&
                   GenerateChangeNotifications == other.GenerateChangeNotifications &&
                   SkipEqualityCheckForChangeNotifications == other.SkipEqualityCheckForChangeNotifications &&
                   EqualityComparer<EntityTypeReference>.Default.Equals(BaseType, other.BaseType) &&
                   _properties.ToHashSet().SetEquals(other.Properties.ToHashSet()) &&
                   _implementedInterfaces.ToHashSet().SetEquals(other.ImplementedInterfaces.ToHashSet()) &&
                   _attributes.Equals(other.Attributes) &&
                   IsEnum.Equals(other.IsEnum) &&
                   _values.SequenceEqual(other.Values);
        }

        /// <summary>
        /// The static object.Equals handles null on either side before calling the overridden
        /// Equals.
        /// </summary>
        public static bool operator ==(EntityType left, EntityType right) => Equals(left, right);
        public static bool operator !=(EntityType left, EntityType right) => !Equals(left, right);

        /// <summary>
        /// The flag set here affects only ValidateBaseType; the Attributes check still runs.
        /// </summary>
        [OnDeserializing]
        internal void OnDeserializing(StreamingContext context)
        {
            _deserializing = true;
        }

        [OnDeserialized]
        internal void OnDeserialized(StreamingContext context)
        {
            _deserializing = false;
        }
    }
}
