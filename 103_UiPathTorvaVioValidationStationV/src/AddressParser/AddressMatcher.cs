/*
 * Builds and completes candidate readings of which address parts name a city, a region and a
 * country. FindAllMatches pairs each city match from CityMatcher with every country match for it
 * and that country's region matches, and also with region matches that need no country. Each
 * pairing becomes a MatchedData. The caller ranks these candidates and hands the winner to
 * FillMissingParts, which infers a region or country the text did not state.
 */
using System;
using System.Collections.Immutable;
using System.Linq;

namespace UiPath.TorvaVio.ValidationStation.ValueParsing.AddressParser
{
    internal class AddressMatcher
    {
        /// <summary>
        /// Each city match yields at least one candidate, because AddMatchesWithoutCountries adds a
        /// city-only entry when no region matches. The result is empty only when CityMatcher
        /// returns no city.
        /// </summary>
        public static ImmutableArray<MatchedData> FindAllMatches(ImmutableArray<string> partsToProcess)
        {
            var matchedData = ImmutableArray.CreateBuilder<MatchedData>();
            var cityMatches = CityMatcher.FindCityMatches(partsToProcess);
            foreach (var matchedCity in cityMatches)
            {
                AddMatchesWithCountries(partsToProcess, matchedCity, matchedData);

                AddMatchesWithoutCountries(partsToProcess, matchedCity, matchedData);
            }

            return matchedData.ToImmutable();
        }

        /// <summary>
        /// Checks run in order, and the first one that produces a value returns. Inferred
        /// components get Index -1 and a Length equal to their Parts count. If a lookup returns
        /// null, the later checks still run.
        /// </summary>
        public static MatchedData FillMissingParts(MatchedData bestMatch)
        {
            if (bestMatch.CityMatch.Success
                && bestMatch.CountryMatch.Success
                && bestMatch.RegionMatch.Success)
            {
                return bestMatch;
            }

            if (bestMatch.CountryMatch.Success
                && !bestMatch.RegionMatch.Success)
            {
                var regionTryResult = RegionMatcher.FindMissingRegion(bestMatch);
                if (regionTryResult != null)
                {
                    var regionMatch = new Match<Region>(true, regionTryResult.Value.Parts.Length, -1, regionTryResult.Value);
                    return new MatchedData(bestMatch.CityMatch, regionMatch, bestMatch.CountryMatch);
                }
            }

            if (!bestMatch.CountryMatch.Success
                && bestMatch.RegionMatch.Success)
            {
                var countryTryResult = CountryMatcher.FindMissingCountry(bestMatch);
                if (countryTryResult != null)
                {
                    var countryMatch = new Match<Country>(true, countryTryResult.Value.Parts.Length, -1, countryTryResult.Value);
                    return new MatchedData(bestMatch.CityMatch, bestMatch.RegionMatch, countryMatch);
                }
            }

            // Reached when the earlier steps returned nothing, including when a country was
            // already matched. In that case the city's only country replaces the existing country
            // match. If that country has exactly one region, the region match is replaced too;
            // otherwise the existing region match is kept.
            if (bestMatch.CityMatch.Success
                && bestMatch.CityMatch.Value.Countries.Length == 1)
            {
                var singleCountry = bestMatch.CityMatch.Value.Countries.Single();
                var countryMatch = new Match<Country>(true, singleCountry.Parts.Length, -1, singleCountry);
                if (singleCountry.Regions.Length == 1)
                {
                    var singleRegion = singleCountry.Regions.Single();
                    var regionMatch = new Match<Region>(true, singleRegion.Parts.Length, -1, singleRegion);
                    return new MatchedData(bestMatch.CityMatch, regionMatch, countryMatch);
                }

                return new MatchedData(bestMatch.CityMatch, bestMatch.RegionMatch, countryMatch);
            }

            return bestMatch;
        }

        /// <summary>
        /// Adds one country-less candidate per region match, or a single city-only candidate when
        /// no region matches.
        /// </summary>
        private static void AddMatchesWithoutCountries(ImmutableArray<string> partsToProcess, Match<City> matchedCity, ImmutableArray<MatchedData>.Builder matches)
        {
            var matchedRegions = RegionMatcher.FindRegionMatches(partsToProcess, matchedCity);
            foreach (var matchedRegion in matchedRegions)
            {
                matches.Add(new MatchedData(matchedCity, matchedRegion, Match<Country>.Empty));
            }

            if (matchedRegions.IsEmpty)
            {
                matches.Add(new MatchedData(matchedCity, Match<Region>.Empty, Match<Country>.Empty));
            }
        }

        /// <summary>
        /// For each country match, adds one candidate per region match inside that country, or one
        /// region-less candidate. It adds nothing when no country matches.
        /// </summary>
        private static void AddMatchesWithCountries(ImmutableArray<string> partsToProcess, Match<City> matchedCity, ImmutableArray<MatchedData>.Builder matches)
        {
            var countryMatches = CountryMatcher.FindCountryMatches(partsToProcess, matchedCity);
            foreach (var matchedCountry in countryMatches)
            {
                var regionMatches = RegionMatcher.FindRegionMatches(partsToProcess, matchedCity, matchedCountry);
                foreach (var matchedRegion in regionMatches)
                {
                    matches.Add(new MatchedData(matchedCity, matchedRegion, matchedCountry));
                }

                if (regionMatches.IsEmpty)
                {
                    matches.Add(new MatchedData(matchedCity, Match<Region>.Empty, matchedCountry));
                }
            }
        }
    }
}
