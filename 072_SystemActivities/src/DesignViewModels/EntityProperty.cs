/*
 * Describes one property of a designer entity: its name, type reference, member access,
 * attributes, collection details and a change-notification flag, each kept in a field set through
 * an init accessor. The Type and CollectionGenericType initializers validate their value, and
 * Attributes is checked as property-target attributes. All of these checks are skipped while a
 * deserialization pass is running, which the OnDeserializing and OnDeserialized callbacks track in
 * _deserializing. The record's generated equality compares all of these fields.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace System.Activities.DesignViewModels
{
    public record EntityProperty
    {
        private readonly EntityTypeReference _type;
        private readonly EntityTypeReference? _collectionType;
        /// <summary>
        /// Not readonly because the serialization callbacks flip it; as an instance field it also
        /// takes part in the record's generated equality.
        /// </summary>
        private bool _deserializing;
        private readonly EntityMemberAccess? _access;
        private readonly string _name;
        private readonly ReadOnlyListWithValueSemantics<EntityAttribute> _attributes;
        private readonly bool _isCollection;
        private readonly bool _skipEqualityCheck;

        /// <summary>
        /// Generated record equality requires matching contracts, so an instance of a derived
        /// record never equals a plain EntityProperty.
        /// </summary>
        protected virtual Type EqualityContract => typeof(EntityProperty);

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public EntityMemberAccess? MemberAccess { get => _access; init => _access = value; }
        public string Name { get => _name; init => _name = value; }
        public EntityTypeReference Type
        {
            get => _type;
            init
            {
                // An invalid type throws here, so the object is never created with it.
                ValidateType(value);
                _type = value;
            }
        }
        public IReadOnlyList<EntityAttribute> Attributes
        {
            get => _attributes;
            init
            {
                if (!_deserializing)
                    AttributeUsageHelper.Validate(value, AttributeTargets.Property);
                _attributes = new ReadOnlyListWithValueSemantics<EntityAttribute>(value);
            }
        }
        /// <summary>
        /// Follows Newtonsoft's ShouldSerialize convention: an empty attribute list is left out of
        /// the JSON.
        /// </summary>
        public bool ShouldSerializeAttributes() => _attributes.Count > 0;
        /// <summary>
        /// DefaultValueHandling.Ignore omits false and null values from JSON, so they come back as
        /// field defaults.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool IsCollection { get => _isCollection; init => _isCollection = value; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public EntityTypeReference? CollectionGenericType
        {
            get => _collectionType;
            init
            {
                ValidateCollectionGenericType(value);
                _collectionType = value;
            }
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool SkipEqualityCheckForChangeNotifications
        {
            get => _skipEqualityCheck;
            init => _skipEqualityCheck = value;
        }

        private void ValidateType(EntityTypeReference value)
        {
            if (_deserializing)
                return;

            // A reference built from a definition name has no ClrType and is accepted unchecked.
            if (value?.ClrType == null)
                return;

            var type = value.ClrType;
            // Compares only the simple name, so a type named IResource in any namespace passes.
            if (type.IsEnum || type.Name == "IResource")
                return; // these can be interfaces (or generated as interfaces, in Resource's case)

            // For example, `typeof(IList<>)` with type arguments passes, while a closed
            // `typeof(IList<int>)` has no TypeArguments and is rejected as an interface.
            if (value.TypeArguments.Count == 0) // able to check only CLR type, dynamic generic types cannot be checked
            {
                if (type.IsInterface)
                    throw new ArgumentException("EntityProperty does not accept interface types", nameof(value));

                if (type.IsAbstract)
                    throw new ArgumentException("EntityProperty does not accept abstract types", nameof(value));
            }
        }

        private void ValidateCollectionGenericType(EntityTypeReference? value)
        {
            if (_deserializing)
                return;

            if (value == null)
                return;

            var type = value.ClrType;
            if (type == null)
                return;

            if (type.IsEnum)
                throw new ArgumentException("EntityProperty collection type does not accept enum types", nameof(value));

            // `List<int>` or an open `List<>` passes, while `Dictionary<int,string>` (two
            // arguments) and a non-generic type throw.
            if (!type.IsGenericType || type.GetGenericArguments().Length != 1)
                throw new ArgumentException("EntityProperty collection type must be a generic type with one type argument", nameof(value));
        }

        /// <summary>
        /// Raised before members are populated, so the init accessors above skip validation until
        /// OnDeserialized clears the flag.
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
        
        /// <summary>
        /// Used by `with` expressions; it copies the fields directly, including _deserializing,
        /// without running the init validators.
        /// </summary>
        protected EntityProperty(EntityProperty original)
        {
            _type = original._type;
            _collectionType = original._collectionType;
            _deserializing = original._deserializing;
            _access = original._access;
            _name = original._name;
            _attributes = original._attributes;
            _isCollection = original._isCollection;
            _skipEqualityCheck = original._skipEqualityCheck;
        }

        public EntityProperty()
        {
            // Starts with an empty list so ShouldSerializeAttributes and equality never see null
            // when Attributes is not initialized; _type and _name stay null.
            _attributes = ReadOnlyListWithValueSemantics<EntityAttribute>.Empty;
        }
    }
}
