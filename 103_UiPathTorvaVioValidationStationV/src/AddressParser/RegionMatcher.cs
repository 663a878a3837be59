/*
 * Finds region names or codes in tokenized input after a city is matched. One FindRegionMatches
 * overload searches only the matched country's regions and keeps full-name hits clear of both the
 * city and country tokens. The other searches the regions of every country the city occurs in and
 * checks only the city span. Each region is tried at every token, by its words and by its code as
 * a single token. FindMissingRegion returns a country's region when it has exactly one.
 */
using System.Collections.Immutable;
using System.Linq;

namespace UiPath.TorvaVio.ValidationStation.ValueParsing.AddressParser
{
    internal class RegionMatcher
    {
        public static Region? FindMissingRegion(MatchedData bestMatch)
        {
            var regionsFromCountry = bestMatch.CountryMatch.Value.Regions;
            // Zero or several regions give null, so a region is filled in only when the country
            // leaves no choice.
            if (regionsFromCountry.Length != 1)
                return null;

            return regionsFromCountry.Single();
        }

        public static ImmutableArray<Match<Region>> FindRegionMatches(ImmutableArray<string> partsToProcess, Match<City> matchedCity, Match<Country> matchedCountry)
        {
            var matches = ImmutableArray.CreateBuilder<Match<Region>>();

            foreach (var region in matchedCountry.Value.Regions)
            {
                for (var i = 0; i < partsToProcess.Length; i++)
                {
                    var count = i;
                    // count advances once per matching region word; after stepping back, length is
                    // the number of words matched from i.
                    foreach (var regionWord in region.Parts)
                    {
                        if (count >= partsToProcess.Length || !AddressParserUtil.AreSameString(regionWord, partsToProcess[count]))
                        {
                            break;
                        }
                        count++;
                    }
                    count--;

                    var length = count - i + 1;
                    // A whole-name hit must miss both the country span and the city span. For a
                    // country at index 5 with length 1, a region starting at 5 is dropped.
                    if (length == region.Parts.Length && !AddressParserUtil.IntervalOverlap(matchedCountry.Index, matchedCountry.Index + matchedCountry.Length - 1, i, count) && !AddressParserUtil.IntervalOverlap(matchedCity.Index, matchedCity.Index + matchedCity.Length - 1, i, count))
                    {
                        matches.Add(new Match<Region>(true, length, i, region));
                    }

                    // not a duplicate; this is using state postalCode
                    if (AddressParserUtil.AreSameString(partsToProcess[i], region.Code))
                    {
                        count++;
                        length = 1;

                        // Code hits are checked only against the city span, not the country span.
                        if (!AddressParserUtil.IntervalOverlap(matchedCity.Index, matchedCity.Index + matchedCity.Length - 1, i, count))
                        {
                            matches.Add(new Match<Region>(true, length, i, region));
                        }
                    }
                }
            }

            return matches.ToImmutable();
        }

        public static ImmutableArray<Match<Region>> FindRegionMatches(ImmutableArray<string> partsToProcess, Match<City> matchedCity)
        {
            var matches = ImmutableArray.CreateBuilder<Match<Region>>();

            // The regions of all the city's countries are flattened, so a region listed under two
            // countries is tried twice and can produce two matches.
            var regionsFromCity = matchedCity.Value.Countries.SelectMany(country => country.Regions);

            foreach (var region in regionsFromCity)
            {
                for (var i = 0; i < partsToProcess.Length; i++)
                {
                    var count = i;
                    foreach (var regionWord in region.Parts)
                    {
                        if (count >= partsToProcess.Length || !AddressParserUtil.AreSameString(regionWord, partsToProcess[count]))
                        {
                            break;
                        }
                        count++;
                    }
                    count--;

                    var length = count - i + 1;
                    // With no country known, only the city span blocks a full-name hit.
                    if (length == region.Parts.Length && !AddressParserUtil.IntervalOverlap(matchedCity.Index, matchedCity.Index + matchedCity.Length - 1, i, count))
                    {
                        matches.Add(new Match<Region>(true, length, i, region));
                    }

                    // not a duplicate; this is using state postalCode
                    if (AddressParserUtil.AreSameString(partsToProcess[i], region.Code))
                    {
                        count++;
                        length = 1;

                        if (!AddressParserUtil.IntervalOverlap(matchedCity.Index, matchedCity.Index + matchedCity.Length - 1, i, count))
                        {
                            matches.Add(new Match<Region>(true, length, i, region));
                        }
                    }
                }
            }

            return matches.ToImmutable();
        }
    }
}
