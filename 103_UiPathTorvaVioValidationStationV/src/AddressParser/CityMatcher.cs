/*
 * Finds cities inside tokenized address text, using an embedded gzip-compressed CSV. The data is
 * read once into a table keyed by the uppercased first letter of each city name. FindCityMatches
 * looks up the bucket for each input token's first letter, then compares the city's words against
 * consecutive tokens, letting "St" and "Saint" stand for each other. Each whole-name hit becomes a
 * Match<City> holding its start index and token count, which the country, region and zip steps use
 * to avoid reusing the city's tokens.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Reflection;
using TinyCsvParser;
using UiPath.TorvaVio.Utils;
using Check = UiPath.TorvaVio.Utils.Check;

namespace UiPath.TorvaVio.ValidationStation.ValueParsing.AddressParser
{
    internal class CityMatcher
    {
        /// <summary>
        /// Built by ReadEmbeddedAddressData when the class is first used, so the file is read once.
        /// </summary>
        private static readonly ImmutableDictionary<char, ImmutableArray<City>> s_citiesByInitial = ReadEmbeddedAddressData();

        public static ImmutableArray<Match<City>> FindCityMatches(ImmutableArray<string> partsToProcess)
        {
            var matches = ImmutableArray.CreateBuilder<Match<City>>();

            for (var i = 0; i < partsToProcess.Length; ++i)
            {
                // Only cities sharing the token's uppercased first letter are tried. The token
                // must be non-empty, which holds for SplitIntoParts output.
                if (!s_citiesByInitial.TryGetValue(char.ToUpper(partsToProcess[i][0]), out var cities))
                {
                    // Did not find city that starts with the same first letter
                    continue;
                }

                foreach (var city in cities)
                {
                    // count walks the input from i, advancing once for each city word that
                    // matches.
                    var count = i;
                    foreach (var cityWord in city.Parts)
                    {
                        // A St/Saint swap counts as a matched word without comparing the two.
                        if (DoesCityBeginWithSaint(partsToProcess, city, count, cityWord))
                        {
                            count++;
                            continue;
                        }

                        if (count >= partsToProcess.Length || !AddressParserUtil.AreSameString(cityWord, partsToProcess[count]))
                        {
                            break;
                        }
                        count++;
                    }
                    // count ends one past the last matched token, so stepping back makes length
                    // the number of words matched. For input ["New","York","NY"] and city "New
                    // York" at i = 0, count reaches 2, steps back to 1, and length is 2.
                    count--;

                    var length = count - i + 1;

                    // Only whole-name hits count. A city named Box directly after a PO token is
                    // dropped, so "PO Box" is not read as a city.
                    if (length == city.Parts.Length && (i == 0 || !AddressParserUtil.AreSameString("Box", city.Name) || !AddressParserUtil.IsPoBox(partsToProcess[i - 1])))
                    {
                        matches.Add(new Match<City>(true, length, i, city));
                    }
                }
            }

            return matches.ToImmutable();
        }

        public static bool DoesCityBeginWithSaint(ImmutableArray<string> partsToProcess, City foundCity, int lastIndex, string cityWord)
        {
            // Single-word cities never take the St/Saint swap.
            if (foundCity.Parts.Length <= 1)
                return false;

            // The swap is allowed only while enough tokens remain from lastIndex to hold every
            // city word. With 5 tokens and a 2-word city, lastIndex must be below 4.
            return lastIndex < (partsToProcess.Length - foundCity.Parts.Length + 1) &&
                   IsCitySaintNameSpelledDifferent(partsToProcess[lastIndex], cityWord);
        }

        public static bool IsCitySaintNameSpelledDifferent(string part, string cityWord)
        {
            // True when one side is "St" and the other is "Saint", in either order, under
            // AreSameString's loose comparison.
            return AddressParserUtil.AreSameString("St", part) &&
                   AddressParserUtil.AreSameString(cityWord, "Saint") ||
                   AddressParserUtil.AreSameString("Saint", part) &&
                   AddressParserUtil.AreSameString(cityWord, "St");
        }

        public static ImmutableDictionary<char, ImmutableArray<City>> ReadEmbeddedAddressData()
        {
            // The resource is located by the namespace-qualified file name.
            var resourceFilename = typeof(CityMatcher).Namespace + ".AddressFieldsParserData.csv.gz";
            using (var resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceFilename))
            {
                Check.Condition(resourceStream != null, "Unable to find {0} resource file", resourceFilename);

                using (var gZipStream = new System.IO.Compression.GZipStream(resourceStream, System.IO.Compression.CompressionMode.Decompress))
                {
                    var parser = Csv.CsvParserFactory.CreateDefaultParser<Csv.Model.AddressRecord>(new Csv.Mappings.CsvAddressMapping());
                    // Rows are decompressed, decoded as UTF-8 by TinyCsvParser, and each row's
                    // mapped Result is yielded lazily. PrepareAddressData must consume them while
                    // both streams are still open.
                    var entries = parser.ReadFromStream(gZipStream, System.Text.Encoding.UTF8).Select(r => r.Result);
                    var citiesByInitial = PrepareAddressData(entries);
                    return citiesByInitial;
                }
            }
        }

        private static ImmutableDictionary<char, ImmutableArray<City>> PrepareAddressData(System.Collections.Generic.IEnumerable<Csv.Model.AddressRecord> addressRecords)
        {
            // Keeps the first country name seen for each country code.
            var countryCodesToNames = new System.Collections.Generic.Dictionary<string, string>();
            // Nested grouping: first letter, then city name, then country code, then the list of
            // regions.
            var regionsToCities = new System.Collections.Generic.Dictionary<char, System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Region>>>>();

            foreach (var address in addressRecords)
            {
                var city = address.City;
                var countryCode = address.CountryCode;
                var countryName = address.CountryName;
                var regionCode = address.RegionCode;
                var regionName = address.RegionName;
                // The bucket key is the invariant uppercase first character of the city name.
                var initial = char.ToUpperInvariant(city[0]);

                if (!countryCodesToNames.ContainsKey(countryCode))
                {
                    countryCodesToNames.Add(countryCode, countryName);
                }

                if (!regionsToCities.TryGetValue(initial, out var cities))
                {
                    cities = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Region>>>();
                    regionsToCities.Add(initial, cities);
                }

                if (!cities.TryGetValue(city, out var countriesToRegions))
                {
                    countriesToRegions = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Region>>();
                    cities.Add(city, countriesToRegions);
                }

                if (!countriesToRegions.TryGetValue(countryCode, out var regions))
                {
                    regions = new System.Collections.Generic.List<Region>();
                    countriesToRegions.Add(countryCode, regions);
                }

                // Blank region names are skipped, and names already listed for this city and
                // country are not added again, so a country can end up with no regions.
                if (!string.IsNullOrWhiteSpace(regionName) && regions.TrueForAll(r => r.Name != regionName))
                {
                    regions.Add(new Region(regionName, regionCode));
                }
            }

            // Actually transform Dictionary> to ImmutableDictionary>
            var citiesByInitial = ImmutableDictionary.CreateBuilder<char, ImmutableArray<City>>();

            foreach (var foundCities in regionsToCities)
            {
                // Capacities equal the source dictionary counts and exactly that many items are
                // added, which MoveToImmutable requires.
                var citiesBuilder = ImmutableArray.CreateBuilder<City>(foundCities.Value.Count);
                foreach (var city in foundCities.Value)
                {
                    var countriesBuilder = ImmutableArray.CreateBuilder<Country>(city.Value.Count);
                    foreach (var countries in city.Value)
                    {
                        var regionsImmutableArray = ImmutableArray.CreateRange(countries.Value);
                        // The country name comes from the first row seen with that code.
                        countriesBuilder.Add(new Country(countryCodesToNames[countries.Key], countries.Key, regionsImmutableArray));
                    }

                    citiesBuilder.Add(new City(city.Key, countriesBuilder.MoveToImmutable()));
                }

                citiesByInitial.Add(foundCities.Key, citiesBuilder.MoveToImmutable());
            }

            return citiesByInitial.ToImmutable();
        }
    }
}
