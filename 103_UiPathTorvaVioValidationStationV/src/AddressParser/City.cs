/*
 * A city name from the embedded address data, with the countries it occurs in. The name is split
 * once in the constructor into Parts, the tokens CityMatcher compares word by word against input.
 */
using System.Collections.Immutable;

namespace UiPath.TorvaVio.ValidationStation.ValueParsing.AddressParser
{
    internal struct City
    {
        public readonly string Name;
        public readonly ImmutableArray<Country> Countries;
        public readonly ImmutableArray<string> Parts;

        public City(string name, ImmutableArray<Country> countries)
        {
            this.Name = name;
            this.Countries = countries;
            this.Parts = AddressParserUtil.SplitIntoParts(name);
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
