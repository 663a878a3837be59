using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Serialization;
using System.Text.RegularExpressions;
using System.Runtime.Serialization;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

namespace System.Activities.DesignViewModels
{
    /// <summary>
    /// Refers either to a CLR type or to a named definition the UI understands; JSON stores the CLR
    /// type as an assembly-qualified name without version.
    /// </summary>
    public sealed class EntityTypeReference : IEquatable<EntityTypeReference>
    {
        private readonly Type? _clrType;

        // lazy-loaded from serialized string
        private Lazy<Type?> _lazyClrType;

        /// <summary>
        /// Holds the assembly-qualified name written to JSON; filled on serialize and read on
        /// deserialize.
        /// </summary>
        [JsonProperty("ClrType", DefaultValueHandling = DefaultValueHandling.Ignore)]
        private string? _serializedClrType;

        // used for types like boolean, string, number, that UI are natively able to understand
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string? DefinitionName { get; private set; }

        // can be null when referring to generic parameters (e.g. Dictionary<K,V>.Add(K, V)) or common types (e.g. boolean, string, number)
        [JsonIgnore]
        public Type? ClrType => _lazyClrType?.Value ?? _clrType;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        private EntityTypeReference[] _typeArguments;

        [JsonIgnore]
        public IReadOnlyList<EntityTypeReference> TypeArguments => _typeArguments ?? Array.Empty<EntityTypeReference>();

        /// <summary>
        /// Parameterless constructor for use by deserializers.
        /// </summary>
        [JsonConstructor]
        private EntityTypeReference()
        {
        }

        public EntityTypeReference(string definitionName)
        {
            DefinitionName = definitionName;
        }

        /// <summary>
        /// Unlike the generic-definition constructor, any type is accepted here, including null.
        /// </summary>
        public EntityTypeReference(Type clrType) => _clrType = clrType;

        /// <summary>
        /// Represents the type reference to a CLR <see cref="Type"/> using generic parameters.
        /// </summary>
        /// <param name="genericTypeDefinition">An open generic type representing the type in question, e.g. <c>typeof(KeyValuePair&lt;,&gt;)</c></param>
        /// <param name="typeArguments">The generic type arguments, e.g. <c>{ KeyType, ValueType }</c></param>
        public EntityTypeReference(Type genericTypeDefinition, params EntityTypeReference[] typeArguments)
        {
            if (!genericTypeDefinition.IsGenericTypeDefinition)
                throw new ArgumentException("Must be an open generic type", nameof(genericTypeDefinition));

            if (typeArguments == null)
                throw new ArgumentNullException(nameof(typeArguments));

            if (typeArguments.Length == 0)
                throw new ArgumentException("Type arguments cannot be empty", nameof(typeArguments));

            if (genericTypeDefinition.GetGenericArguments().Length != typeArguments.Length)
                throw new ArgumentException("Type argument count mismatch");

            _clrType = genericTypeDefinition;
            _typeArguments = typeArguments;
        }

        /// <summary>
        /// Tries to get <paramref name="assemblyName"/> without loading the assembly.
        /// If failed, <paramref name="assemblyName"/> will be <see langword="null"/>
        /// </summary>
        public bool TryGetAssemblyNameWithoutLoading(out string? assemblyName)
        {
            assemblyName = null;

            if (_clrType != null)
            {
                // Assembly has already been loaded
                assemblyName = _clrType.Assembly.GetName().Name!;
                return true;
            }

            // A deserialized reference keeps only the name, so the assembly name is taken from the
            // text after the last comma without loading it.
            if (_serializedClrType != null)
            {
                // The assembly was not loaded yet (lazy-loading when deserializing from JSON)
                // We can take assembly name from serialized Assembly-Qualified Name
                var lastIndexOfComma = _serializedClrType.LastIndexOf(',');
                // No comma or a trailing comma means no assembly part, so the name cannot be
                // found.
                if (lastIndexOfComma == -1 || lastIndexOfComma == _serializedClrType.Length - 1)
                    return false;

                assemblyName = _serializedClrType[(lastIndexOfComma + 1)..].Trim();
                return true;
            }

            return false;
        }

        public static implicit operator EntityTypeReference(string definitionName) => new EntityTypeReference(definitionName);
        public static implicit operator EntityTypeReference(Type type) => new EntityTypeReference(type);

        public override string ToString()
        {
            if (ClrType is not null)
                return $"ClrType: {ClrType}";
            
            return $"EntityTypeReference: {DefinitionName}";
        }

        // this serializer processes the ClrType type when serializing to JSON
        // - converts the ClrType type to string before storing in JSON document
        // - loads ClrType from AssemblyQualifiedName when deserializing (lazy-loading)
        [OnSerializing]
        private void OnSerializing(StreamingContext _)
        {
            // not a CLR type reference, so nothing to do
            if (_clrType is null)
                return;

            // already serialized, so nothing to do
            if (_serializedClrType is not null)
                return;

            // Version, culture and key token are stripped so stored JSON still resolves after the
            // assembly version changes.
            _serializedClrType = EntityTypeReferenceHelper.GetAssemblyQualifiedNameWithoutVersion(ClrType);
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext _)
        {
            if (string.IsNullOrEmpty(_serializedClrType))
                return;

            // The type is resolved on first access, and a name that cannot be found then throws.
            _lazyClrType = new Lazy<Type?>(() => Type.GetType(_serializedClrType, true));
        }

        /// <summary>
        /// Comparing ClrType forces lazy resolution, so comparing a deserialized reference loads
        /// its type.
        /// </summary>
        private bool Equals(EntityTypeReference other) => ClrType == other.ClrType && DefinitionName == other.DefinitionName && TypeArguments.SequenceEqual(other.TypeArguments);

        public override bool Equals(object? obj)
        {
            if (obj is null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            if (obj.GetType() != GetType())
                return false;

            return Equals((EntityTypeReference)obj);
        }

        bool IEquatable<EntityTypeReference>.Equals(EntityTypeReference other) => Equals(other);

        public override int GetHashCode() => HashCode.Combine(ClrType, DefinitionName);

        /// <summary>
        /// Unlike ClrType, this looks up the name without throwing; a reference built in code
        /// returns its type, which may be null.
        /// </summary>
        internal bool TryGetClrType(out Type? type)
        {
            type = null;
            if (_lazyClrType is null)
            {
                type = _clrType;
                return true;
            }

            if (_serializedClrType is null)
                return false;

            // Looked up afresh each call instead of through the lazy value.
            type = Type.GetType(_serializedClrType, false);
            return type is not null;
        }

        public static bool operator ==(EntityTypeReference left, EntityTypeReference right) => Equals(left, right);
        public static bool operator !=(EntityTypeReference left, EntityTypeReference right) => !Equals(left, right);

        /// <summary>
        /// Copies only the serialized name, so the clone resolves its type itself on first use;
        /// definition name and type arguments are not copied.
        /// </summary>
        internal static EntityTypeReference CreateDeserializationClone(EntityTypeReference type)
        {
            var result = new EntityTypeReference
            {
                _serializedClrType = type._serializedClrType,
            };
            result.OnDeserialized(default);
            return result;
        }
    }

    internal static class EntityTypeReferenceHelper
    {
        /// <summary>
        /// Matches each ", Version=...", ", Culture=..." and ", PublicKeyToken=..." part, including
        /// those inside generic argument brackets, so all are removed.
        /// </summary>
        private static readonly Regex PartsRegex = new(@",\s*(Version|Culture|PublicKeyToken)=[^\[^\],]*");
        /// <summary>
        /// Names are cached per type for the process lifetime; types without an assembly-qualified
        /// name cache null.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, string?> Cache = new();

        public static string? GetAssemblyQualifiedNameWithoutVersion(Type type)
        {
            if (type is null)
                throw new ArgumentNullException(nameof(type));

            string? ValueFactory(Type f) => f.AssemblyQualifiedName is { } name ? PartsRegex.Replace(name, string.Empty) : null;
            return Cache.GetOrAdd(type, ValueFactory);
        }
    }
}
