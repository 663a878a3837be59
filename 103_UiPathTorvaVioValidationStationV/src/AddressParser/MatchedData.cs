/*
 * Groups the chosen city, region and country matches of one address, so the missing-country,
 * missing-region and zip steps can read them together. Empty holds three unsuccessful matches. The
 * constructor takes city, region and country in that order.
 */
using System.Diagnostics;

namespace UiPath.TorvaVio.ValidationStation.ValueParsing.AddressParser
{
    [DebuggerDisplay("City: {CityMatch}; Country: {CountryMatch}; Region: {RegionMatch}")]
    internal struct MatchedData
    {
        public readonly Match<City> CityMatch;
        public readonly Match<Region> RegionMatch;
        public readonly Match<Country> CountryMatch;

        public static readonly MatchedData Empty = new MatchedData(Match<City>.Empty, Match<Region>.Empty, Match<Country>.Empty);

        public MatchedData(Match<City> cityMatch, Match<Region> regionMatch, Match<Country> countryMatch)
        {
            CityMatch = cityMatch;
            CountryMatch = countryMatch;
            RegionMatch = regionMatch;
        }
    }
}
