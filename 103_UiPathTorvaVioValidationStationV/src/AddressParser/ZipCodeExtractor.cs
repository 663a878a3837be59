/*
 * Picks the postal code out of tokenized address text in three stages. If a country was matched
 * and has a known format, that country's format decides alone. Otherwise every country the matched
 * city occurs in is tried, and a result is used only when exactly one country yields a valid code.
 * Failing both, a window of tokens around the city is scanned for the last token with at least
 * four digits, and that token is rejected when it follows "po box" in the text.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text.RegularExpressions;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.ValidationStation.ValueParsing.AddressParser
{
    internal static class ZipCodeExtractor
    {
        private static readonly DerivedValue s_missing = new DerivedValue("Zip Postal Code", string.Empty);

        public static DerivedValue ExtractZipCode(ImmutableArray<string> partsToProcess, MatchedData bestMatch)
        {
            // The short-circuit runs the city-countries search only when the matched-country step
            // returns false.
            if (TryGetZipFromMatchedCountry(bestMatch, partsToProcess, out var zip) ||
                TryGetZipFromPossibleCountries(bestMatch, partsToProcess, out zip))
            {
                return zip;
            }

            var partsToLookForZipCode = GetPartsToLookForZipCode(partsToProcess, bestMatch);
            var viableZipCode = GetViableZipCode(partsToProcess, partsToLookForZipCode);

            return new DerivedValue("Zip Postal Code", viableZipCode);
        }

        private static bool TryGetZipFromPossibleCountries(MatchedData match, ImmutableArray<string> partsToProcess, out DerivedValue zip)
        {
            if (match.CityMatch.Success)
            {
                var possibleCountries = match.CityMatch.Value.Countries.Select(c => c.Name);
                var zips = new List<DerivedValue>();
                foreach (var country in possibleCountries)
                {
                    if (ZipCodeValidator.HasZipCode(country))
                    {
                        if (TryExtractZipCode(partsToProcess, country, out zip))
                            zips.Add(zip);
                    }
                }

                // Only an unambiguous result is used. If two countries both find a code, or none
                // does, the heuristic below takes over.
                if (zips.Count == 1)
                {
                    zip = zips[0];
                    return true;
                }
            }

            zip = s_missing;
            return false;
        }

        private static bool TryGetZipFromMatchedCountry(MatchedData match, ImmutableArray<string> partsToProcess, out DerivedValue zip)
        {
            if (match.CountryMatch.Success)
            {
                var country = match.CountryMatch.Value.Name;
                if (ZipCodeValidator.HasZipCode(country))
                {
                    // The extraction result is not checked here. Once the matched country has a
                    // format, this step reports success, and zip stays the empty missing value
                    // when no token fits, so no fallback runs.
                    TryExtractZipCode(partsToProcess, country, out zip);
                    return true;
                }
            }

            zip = s_missing;
            return false;
        }

        private static bool TryExtractZipCode(ImmutableArray<string> newPartsToProcess, string country, out DerivedValue extractedZipCode)
        {
            // Scans from the last token backwards, so the first valid token found from the end
            // wins.
            for (var i = newPartsToProcess.Length - 1; i >= 0; i--)
            {
                if (newPartsToProcess[i].Any(char.IsDigit))
                {
                    var possibleZipCode = newPartsToProcess[i];
                    // A token shorter than 4 characters whose predecessor has at most 4 is joined
                    // to it, and only the joined pair is tested: ["SW1A", "1AA"] gives "SW1A 1AA".
                    if (i > 0 && possibleZipCode.Length < 4 && newPartsToProcess[i - 1].Length <= 4)
                    {
                        possibleZipCode = newPartsToProcess[i - 1] + " " + newPartsToProcess[i];
                    }
                    if (ZipCodeValidator.IsValidZipCode(country, possibleZipCode))
                    {
                        extractedZipCode = new DerivedValue("Zip Postal Code", possibleZipCode);
                        return true;
                    }
                }
            }
            extractedZipCode = s_missing;
            return false;
        }

        private static ImmutableArray<string> GetPartsToLookForZipCode(ImmutableArray<string> partsToProcess, MatchedData bestMatch)
        {
            if (!(bestMatch.CityMatch.Success))
                return partsToProcess;

            return GetPartsWithCityMatch(partsToProcess, bestMatch);
        }

        private static ImmutableArray<string> GetPartsWithCityMatch(ImmutableArray<string> partsToProcess, MatchedData bestMatch)
        {
            // The window starts a third of the token count before the city's first word and spans
            // two thirds plus one, with extra room for a multi-word city. With 9 tokens and "New
            // York" at index 4, iThird is 3, firstIndex is 1, and lastIndex is 1+6+1+1 = 9, giving
            // tokens 1 through 8.
            var iThird = partsToProcess.Length / 3;
            var cityFirstWord = bestMatch.CityMatch.Value.Parts[0];
            // This finds the first occurrence of the city's first word, compared ordinally and
            // ignoring case. If the word is absent (say the input has "St" for "Saint"), -1 makes
            // the window start at 0.
            var lastIndexCity = partsToProcess.IndexOf(cityFirstWord, 0, partsToProcess.Length, StringComparer.OrdinalIgnoreCase);
            var firstIndex = lastIndexCity - iThird < 0 ? 0 : lastIndexCity - iThird;
            var lastIndex = firstIndex + 2 * iThird + 1;

            if (bestMatch.CityMatch.Value.Parts.Length > 1)
                lastIndex += bestMatch.CityMatch.Value.Parts.Length - 1;

            // lastIndex is an exclusive end, so it is clamped to the token count.
            if (lastIndex >= partsToProcess.Length)
                lastIndex = partsToProcess.Length;

            return ImmutableArray.Create(partsToProcess, firstIndex, lastIndex - firstIndex);
        }

        private static string GetViableZipCode(ImmutableArray<string> partsToProcess, ImmutableArray<string> partsToLookForZipCode)
        {
            // The last token in the window with four or more digits is chosen; if there is none,
            // the result is an empty string.
            var zipCode = partsToLookForZipCode.LastOrDefault(p => p.Count(char.IsDigit) >= 4) ?? string.Empty;

            if (!string.IsNullOrEmpty(zipCode))
            {
                var joined = StringUtils.Join(partsToProcess, " ");
                const string poxBoxPattern = @"po box:? ";
                var potentialPoBoxMatch = poxBoxPattern + Regex.Escape(zipCode);
                // The chosen token is matched literally, through Regex.Escape, against the whole
                // input joined by spaces. "PO Box 12345" therefore rejects 12345 as a box number.
                if (Regex.IsMatch(joined, potentialPoBoxMatch, RegexOptions.IgnoreCase))
                {
                    zipCode = string.Empty;
                }
            }

            return zipCode;
        }
    }
}
