/*
 * Finds countries in tokenized input, limited to the countries the matched city occurs in.
 * AddAlternateCountryValues first widens those with alternate names and codes. Each country is
 * then tried at every token by full name, by its code, and by a short code standing for an
 * alternate code; hits overlapping the city's tokens are dropped. FindMissingCountry supplies the
 * country from the city and region when only one fits.
 */
using System.Collections.Immutable;
using System.Linq;

namespace UiPath.TorvaVio.ValidationStation.ValueParsing.AddressParser
{
    internal class CountryMatcher
    {
        private static readonly ImmutableArray<AlternateCountry> s_countryAlternatives = ImmutableArray.Create(
            new AlternateCountry("United States", "US", "United States of America", "USA"),
            new AlternateCountry("United Kingdom", "UK", "United Kingdom", "GB"));

        public static ImmutableArray<Match<Country>> FindCountryMatches(ImmutableArray<string> partsToProcess, Match<City> matchedCity)
        {
            var countriesFromCity = AddAlternateCountryValues(matchedCity.Value.Countries);
            var matches = ImmutableArray.CreateBuilder<Match<Country>>();

            foreach (var country in countriesFromCity)
            {
                for (var i = 0; i < partsToProcess.Length; i++)
                {
                    var count = i;
                    foreach (var countryWord in country.Parts)
                    {
                        if (count >= partsToProcess.Length || !AddressParserUtil.AreSameString(countryWord, partsToProcess[count]))
                        {
                            break;
                        }
                        count++;
                    }
                    count--;

                    var length = count - i + 1;
                    // A full-name hit needs every country word matched from i, with the span
                    // i..count not touching the city's span.
                    if (length == country.Parts.Length && !AddressParserUtil.IntervalOverlap(matchedCity.Index, matchedCity.Index + matchedCity.Length - 1, i, count))
                    {
                        matches.Add(new Match<Country>(true, length, i, country));
                    }

                    // not a duplicate; this is using countryCode
                    if (AddressParserUtil.AreSameString(partsToProcess[i], country.Code))
                    {
                        count++;
                        length = 1;

                        if (!AddressParserUtil.IntervalOverlap(matchedCity.Index, matchedCity.Index + matchedCity.Length - 1, i, count))
                        {
                            matches.Add(new Match<Country>(true, length, i, country));
                        }
                    }

                    // Covers a short code such as "US" in the input standing for an added
                    // alternate country whose code is "USA".
                    if (HasCodeAlternatives(partsToProcess[i], country.Code))
                    {
                        count++;
                        length = 1;

                        if (!AddressParserUtil.IntervalOverlap(matchedCity.Index, matchedCity.Index + matchedCity.Length - 1, i, count))
                        {
                            matches.Add(new Match<Country>(true, length, i, country));
                            partsToProcess.RemoveAt(i);
                        }
                    }
                }
            }

            return matches.ToImmutable();
        }

        public static Country? FindMissingCountry(MatchedData bestMatch)
        {
            // Keeps the city's countries whose region list contains the matched region under
            // Region equality (code, name and words). Zero or several candidates give null.
            var countriesFromCity = bestMatch.CityMatch.Value.Countries.Where(country => country.Regions.Contains(bestMatch.RegionMatch.Value)).ToArray();
            if (countriesFromCity.Length != 1)
                return null;

            return countriesFromCity.Single();
        }

        private static ImmutableArray<Country> AddAlternateCountryValues(ImmutableArray<Country> matchedCountries)
        {
            // All originals come first. Each original whose name equals an alternative's Name then
            // gets a copy appended with the alternate name and code but the same regions, so
            // United States also yields United States of America / USA.
            var countriesBuilder = ImmutableArray.CreateBuilder<Country>();
            countriesBuilder.AddRange(matchedCountries);

            foreach (var countryAlternative in s_countryAlternatives)
            {
                foreach (var matchedCountry in matchedCountries)
                {
                    if (countryAlternative.Name == matchedCountry.Name)
                    {
                        countriesBuilder.Add(new Country(countryAlternative.AlternateName, countryAlternative.AlternateCode, matchedCountry.Regions));
                    }
                }
            }

            return countriesBuilder.ToImmutable();
        }

        private static bool HasCodeAlternatives(string token, string code)
        {
            // Exact, case-sensitive test: the token is an alternative's short code and code is
            // that alternative's long code.
            return s_countryAlternatives.Any(ca => ca.Code == token && ca.AlternateCode == code);
        }
    }
}
