/*
 * Wraps a criterion value, or marks the empty criterion, so it can serve as a dictionary key. Two
 * criteria are equal only when they hold the same Value reference and the same IsEmpty flag.
 */
using System;

namespace System.Activities.DesignViewModels
{
    internal class Criteria : IEquatable<Criteria>
    {
        public Criteria(object value)
        {
            Value = value;
        }

        private Criteria(bool isEmpty)
        {
            IsEmpty = isEmpty;
        }

        public object Value { get; private set; }

        public bool IsEmpty { get; private set; }

        public static Criteria Empty()
        {
            return new Criteria(true);
        }

        public override bool Equals(object obj)
        {
            var toCompare = obj as Criteria;

            if (toCompare == null)
            {
                return false;
            }
            return Equals(toCompare);
        }

        public bool Equals(Criteria other)
        {
            // Value is typed object, so == compares references: two separate boxes of the same
            // enum value do not match, and lookups depend on reusing one stored instance.
            return Value == other.Value && IsEmpty == other.IsEmpty;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Value, IsEmpty);
        }
    }
}
