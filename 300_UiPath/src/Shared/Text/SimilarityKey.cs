/*
 * An unordered pair of characters used as an equality key, so ('a','b') equals ('b','a').
 */
using System;

namespace UiPath.Shared.Text
{
    internal struct SimilarityKey : IEquatable<SimilarityKey>
    {
        private readonly int _hashCode;
        public SimilarityKey(char char1, char char2)
        {
            Char1 = char1;
            Char2 = char2;
            // OR is symmetric, so swapped pairs get the same hash and hashing agrees with Equals.
            _hashCode = char1.GetHashCode() | char2.GetHashCode();
        }

        public char Char1 { get; }
        public char Char2 { get; }

        public bool Equals(SimilarityKey other)
            => (Char1 == other.Char1 && Char2 == other.Char2) || (Char1 == other.Char2 && Char2 == other.Char1);

        public override bool Equals(object obj)
        {
            if (obj is SimilarityKey)
            {
                var other = (SimilarityKey)obj;
                return Equals(other);
            }
            return false;
        }
        public override int GetHashCode() => _hashCode;
    }
}
