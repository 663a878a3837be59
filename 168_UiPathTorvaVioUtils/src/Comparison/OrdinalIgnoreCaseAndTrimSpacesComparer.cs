/*
 * A singleton string comparer that treats two strings as equal when they match ordinally, ignoring
 * case, after leading and trailing white space is trimmed. Equals and GetHashCode agree, so it can
 * serve as a key comparer for dictionaries or sets.
 */
using System;

namespace UiPath.TorvaVio.Utils.Comparison
{
    internal class OrdinalIgnoreCaseAndTrimSpacesComparer : StringComparer
    {
        private static readonly OrdinalIgnoreCaseAndTrimSpacesComparer s_instance = new OrdinalIgnoreCaseAndTrimSpacesComparer();

        private OrdinalIgnoreCaseAndTrimSpacesComparer()
        {
        }

        public static OrdinalIgnoreCaseAndTrimSpacesComparer Instance
        {
            get { return s_instance; }
        }

        public override int Compare(string x, string y)
        {
            // String == compares values, so equal text or two nulls return 0 here; after that,
            // null sorts before any non-null string.
            if (x == y)
            {
                return 0;
            }

            if (x == null)
            {
                return -1;
            }

            if (y == null)
            {
                return 1;
            }

            return string.Compare(x.Trim(), y.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(string x, string y)
        {
            if (x == y)
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            return string.Compare(x.Trim(), y.Trim(), StringComparison.OrdinalIgnoreCase) == 0;
        }

        public override int GetHashCode(string obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }

            // Hashes the trimmed text with the ordinal ignore-case hasher, so " Abc" and "abc "
            // get the same hash, which matches Equals.
            return OrdinalIgnoreCase.GetHashCode(obj.Trim());
        }
    }
}
