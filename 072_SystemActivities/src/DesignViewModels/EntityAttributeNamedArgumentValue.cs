using System.Runtime.Serialization;

namespace System.Activities.DesignViewModels
{
    /// <summary>
    /// A named attribute argument whose equality is by name and value, so it can take part in value
    /// comparison of attributes.
    /// </summary>
    public sealed class EntityAttributeNamedArgumentValue : IEquatable<EntityAttributeNamedArgumentValue>
    {
        /// <summary>
        /// One shared null value stands in for a missing value, so Value never returns null.
        /// </summary>
        private static readonly EntityAttributeArgumentValue NullValue = new EntityAttributeArgumentValue(null);

        private EntityAttributeArgumentValue _value = NullValue;

        /// <summary>
        /// Creates an instance of <see cref="EntityAttributeNamedArgumentValue"/> using the given <see cref="Name"/> and given <see cref="Value"/>
        /// </summary>
        /// <param name="name">The name to pass to the <see cref="Name"/> property</param>
        /// <param name="value">The value to pass to the <see cref="Value"/> property</param>
        public static EntityAttributeNamedArgumentValue Create(string name, object? value)
        {
            return new EntityAttributeNamedArgumentValue()
            {
                Name = name,
                Value = new EntityAttributeArgumentValue(value)
            };
        }

        /// <summary>
        /// Gets the name of the argument
        /// </summary>
        public string Name { get; init; }

        /// <summary>
        /// Gets the argument's value
        /// </summary>
        public EntityAttributeArgumentValue Value
        {
            get => _value;
            // Assigning null stores the shared null value instead, keeping Value non-null.
            init => _value = value ?? NullValue;
        }

        public bool Equals(EntityAttributeNamedArgumentValue? other) =>
            other != null &&
            Equals(Name, other.Name) &&
            Equals(Value, other.Value);

        public override bool Equals(object? obj) =>
            ReferenceEquals(this, obj) || obj is EntityAttributeNamedArgumentValue other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(Name, Value);
        public static bool operator ==(EntityAttributeNamedArgumentValue left, EntityAttributeNamedArgumentValue right) => Equals(left, right);
        public static bool operator !=(EntityAttributeNamedArgumentValue left, EntityAttributeNamedArgumentValue right) => !Equals(left, right);

        [OnDeserialized]
        private void OnDeserialized(StreamingContext _)
        {
            // After deserialization the value is replaced by a clone built for deserialized data;
            // if that returns null, the shared null value is used.
            _value = EntityAttributeArgumentValue.CreateDeserializationClone(_value) ?? NullValue;
        }
    }
}
