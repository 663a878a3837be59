/*
 * Immutable list that copies its input into an array and compares as a set, ignoring order and
 * repeated items, so [1,1,2] equals [2,1]. A null input gives an empty list. The converter
 * attribute makes Newtonsoft serialize it through JsonReadOnlyListWithValueSemanticsConverter.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace System.Activities.DesignViewModels
{
    using Newtonsoft.Json;

    [JsonConverter(typeof(JsonReadOnlyListWithValueSemanticsConverter))]
    public sealed class ReadOnlyListWithValueSemantics<T>
        : IReadOnlyList<T>
        , IEquatable<IReadOnlyList<T>>
    {
        /// <summary>
        /// Shared empty instance, built through the constructor's null path.
        /// </summary>
        public static readonly ReadOnlyListWithValueSemantics<T> Empty = new(null);
        private readonly T[] _values;

        public ReadOnlyListWithValueSemantics(IReadOnlyList<T> values)
        {
            _values = values?.ToArray() ?? Array.Empty<T>();
        }

        #region IReadOnlyList

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)_values).GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _values.GetEnumerator();

        public T this[int index] => ((IReadOnlyList<T>)_values)[index];

        public int Count => ((IReadOnlyCollection<T>)_values).Count;

        #endregion

        #region IEquatable implementation

        public bool Equals(IReadOnlyList<T> other)
        {
            if (other is null)
            {
                return false;
            }

            // An empty list equals only another empty list, whatever its type.
            if (_values.Length == 0)
            {
                return other.Count == 0;
            }

            // Both sides become HashSets with the default equality comparer, so Equals on the item
            // type decides which items match.
            return _values.ToHashSet().SetEquals(other.ToHashSet());
        }

        /// <summary>
        /// Order-independent sum, matching the set-based Equals. Duplicates are counted once, so
        /// [1,1,2] and [1,2] hash the same.
        /// </summary>
        public override int GetHashCode()
        {
            // Example for ints, whose hash is their own value: [2,1,2] gives 19 + 2 + 1 = 22. A
            // null item adds 19, and unchecked lets the sum wrap.
            var hashCode = 19;

            foreach (var value in _values.Distinct())
            {
                unchecked
                {
                    hashCode += value?.GetHashCode() ?? 19;
                }
            }

            return hashCode;
        }
        #endregion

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

            // Through object.Equals, only another ReadOnlyListWithValueSemantics<T> can match,
            // while the == operators accept any IReadOnlyList<T>. Comparing with a plain array
            // therefore gives false here, but true through == when the items form the same set.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((IReadOnlyList<T>)obj);
        }

        public static bool operator ==(ReadOnlyListWithValueSemantics<T> left, IReadOnlyList<T> right)
        {
            if (left is null)
            {
                return right is null;
            }

            return left.Equals(right);
        }

        public static bool operator !=(ReadOnlyListWithValueSemantics<T> left, IReadOnlyList<T> right) => !(left == right);

        /// <summary>
        /// Mirrors the operator above with the list on the right, so both operand orders compare
        /// the same way.
        /// </summary>
        public static bool operator ==(IReadOnlyList<T> left, ReadOnlyListWithValueSemantics<T> right)
        {
            if (right is null)
            {
                return left is null;
            }

            return right.Equals(left);
        }

        public static bool operator !=(IReadOnlyList<T> left, ReadOnlyListWithValueSemantics<T> right) => !(right == left);
    }
}
