/*
 * A region name and code from the address data, with its name split into tokens for word-by-word
 * matching. Equality compares code, name and tokens; ImmutableArray.Contains relies on this in
 * FindMissingCountry.
 */
using System;
using System.Collections.Immutable;
using System.Linq;

namespace UiPath.TorvaVio.ValidationStation.ValueParsing.AddressParser
{
    internal struct Region : IEquatable<Region>
    {
        public readonly string Name;
        public readonly string Code;
        public readonly ImmutableArray<string> Parts;

        public Region(string name, string code)
        {
            this.Code = code;
            this.Name = name;
            this.Parts = AddressParserUtil.SplitIntoParts(name);
        }

        public bool Equals(Region other)
        {
            return this.Code == other.Code && this.Name == other.Name && this.Parts.SequenceEqual(other.Parts);
        }

        public override bool Equals(object obj)
        {
            return (obj is Region) && this.Equals((Region)obj);
        }

        public override int GetHashCode()
        {
            // Hashing by Name alone stays consistent with Equals, since equal regions always share
            // a Name.
            return this.Name.GetHashCode();
        }

        public static bool operator ==(Region left, Region right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Region left, Region right)
        {
            return !left.Equals(right);
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
