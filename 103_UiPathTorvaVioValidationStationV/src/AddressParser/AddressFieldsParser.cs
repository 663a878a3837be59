using System;
using System.Collections.Immutable;
using System.Linq;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.ValidationStation.ValueParsing.AddressParser
{
    internal static class AddressFieldsParser
    {
        /// <summary>
        /// Every step builds new immutable arrays, so partsToProcess stays intact and is reused for
        /// the zip-code search after newPartsToProcess has been derived from it.
        /// </summary>
        public static ImmutableArray<DerivedValue> Parse(string value)
        {
            var partsToProcess = AddressParserUtil.SplitIntoParts(value);

            var bestMatch = GetBestMatch(partsToProcess);

            var newPartsToProcess = RemoveMatchedParts(partsToProcess, bestMatch);

            var bestMatchFilled = AddressMatcher.FillMissingParts(bestMatch);
            var secondAddressLine = FindSecondAddressLine(newPartsToProcess);
            // The zip code is searched in the full part list with the second-line words taken out,
            // not in the list with matched parts removed. The filled match is passed so the
            // extractor can take the chosen location into account.
            var zipCode = ZipCodeExtractor.ExtractZipCode(RemoveSecondAddressLine(partsToProcess, secondAddressLine), bestMatchFilled);

            var firstAddressLine = FindFirstAddressLine(RemoveZipCodeFromTheParts(newPartsToProcess, zipCode), secondAddressLine);

            return AddFinalResults(bestMatchFilled, zipCode, secondAddressLine, firstAddressLine);
        }

        /// <summary>
        /// Candidates are ranked by several keys in turn. Those with a city come first, then those
        /// with more successful components among city, country and region. After that, longer city
        /// matches win, then a longer country match (or region match when no country matched), then
        /// a city found later in the input. For example, a city-plus-country candidate loses to a
        /// city-country-region candidate on the count, 2 against 3. DefaultIfEmpty makes the result
        /// MatchedData.Empty when there are no candidates.
        /// </summary>
        private static MatchedData GetBestMatch(ImmutableArray<string> partsToProcess)
        {
            return AddressMatcher.FindAllMatches(partsToProcess)
                .OrderByDescending(match => match.CityMatch.Success)
                .ThenByDescending(match => (match.CountryMatch.Success ? 1 : 0) + (match.CityMatch.Success ? 1 : 0) + (match.RegionMatch.Success ? 1 : 0))
                .ThenByDescending(match => match.CityMatch.Length)
                .ThenByDescending(match => match.CountryMatch.Success
                                                ? match.CountryMatch.Length
                                                : (match.RegionMatch.Success ? match.RegionMatch.Length : 0))
                .ThenByDescending(match => match.CityMatch.Index)
                .DefaultIfEmpty(MatchedData.Empty)
                .FirstOrDefault();
        }

        /// <summary>
        /// A part is kept only if its index lies outside the [Index, Index + Length) span of all
        /// three matches. With CityMatch at Index 3 and Length 2, parts 3 and 4 are dropped, while
        /// part 5 is kept unless another span covers it.
        /// </summary>
        private static ImmutableArray<string> RemoveMatchedParts(ImmutableArray<string> partsToProcess, MatchedData bestMatch)
        {
            var builder = ImmutableArray.CreateBuilder<string>();

            for (int i = 0; i < partsToProcess.Length; i++)
            {
                if ((i < bestMatch.CityMatch.Index) || (i >= bestMatch.CityMatch.Index + bestMatch.CityMatch.Length))
                {
                    if ((i < bestMatch.CountryMatch.Index) || (i >= bestMatch.CountryMatch.Index + bestMatch.CountryMatch.Length))
                    {
                        if ((i < bestMatch.RegionMatch.Index) || (i >= bestMatch.RegionMatch.Index + bestMatch.RegionMatch.Length))
                        {
                            builder.Add(partsToProcess[i]);
                        }
                    }
                }
            }

            return builder.ToImmutable();
        }

        /// <summary>
        /// Walks the parts from the front while at least two remain, so the last part is never
        /// examined as a front part. Example: ["Suite","200","Main"] merges to ["Suite 200","Main"]
        /// and records "Suite 200". "Suite 200" and "Main" then do not merge, "Suite 200" is
        /// dropped and the loop stops, returning "Suite 200".
        /// </summary>
        private static string FindSecondAddressLine(ImmutableArray<string> partsToProcessWithoutZipCode)
        {
            var secondAddressLineParts = ImmutableArray.CreateBuilder<string>();
            var partsToProcessCopy = partsToProcessWithoutZipCode.ToBuilder();
            while (partsToProcessCopy.Count >= 2)
            {
                var current = partsToProcessCopy[0];
                // A PO box front part adds itself and the next one or two parts, and the merge
                // check below still runs on the same front part in the same pass.
                if (AddressParserUtil.IsPoBox(current))
                {
                    secondAddressLineParts.Add(partsToProcessCopy[0]);
                    secondAddressLineParts.Add(partsToProcessCopy[1]);
                    if (partsToProcessCopy.Count > 2)
                    {
                        secondAddressLineParts.Add(partsToProcessCopy[2]);
                    }
                }

                // Merging replaces the first two entries with one joined entry, so the list still
                // shrinks by one each pass and the loop ends. The merged string is tested again
                // against the following part, so chains such as a subdivision word, a number and
                // another subdivision word can join.
                if (ShouldMergeParts(current, partsToProcessCopy[1]))
                {
                    partsToProcessCopy = MergePartsFor(partsToProcessCopy);
                    secondAddressLineParts.Add(partsToProcessCopy[0]);
                }
                else
                {
                    partsToProcessCopy.RemoveAt(0);
                }
            }

            return string.Join(" ", secondAddressLineParts);
        }

        /// <summary>
        /// Drops every part that AreSameString matches against any word of the second line, so a
        /// repeated word is removed at each occurrence, not just once.
        /// </summary>
        private static ImmutableArray<string> RemoveSecondAddressLine(ImmutableArray<string> newPartsToProcess, string secondAddressLine)
        {
            if (string.IsNullOrEmpty(secondAddressLine))
            {
                return newPartsToProcess;
            }

            var splitSecondAddressLine = AddressParserUtil.SplitIntoParts(secondAddressLine);
            return newPartsToProcess
                .Where(newPartToProcess => !splitSecondAddressLine.Any(secondAddressLinePart => AddressParserUtil.AreSameString(secondAddressLinePart, newPartToProcess)))
                .ToImmutableArray();
        }

        /// <summary>
        /// For a two-word zip code, ImmutableArray.Remove drops only the first equal occurrence of
        /// each word. Otherwise every part exactly equal (ordinal ==) to the whole zip value is
        /// removed.
        /// </summary>
        private static ImmutableArray<string> RemoveZipCodeFromTheParts(ImmutableArray<string> newPartsToProcess, DerivedValue zipCode)
        {
            var zipCodeParts = AddressParserUtil.SplitIntoParts(zipCode.Value);
            if (zipCodeParts.Length == 2)
            {
                return newPartsToProcess.Remove(zipCodeParts[0]).Remove(zipCodeParts[1]);
            }

            return newPartsToProcess
                .Where(part => part != zipCode.Value)
                .ToImmutableArray();
        }

        /// <summary>
        /// The first line is the remaining parts, in input order, that CaseInsensitiveContains does
        /// not find among the second line's words, joined by single spaces. It is empty when
        /// nothing is left.
        /// </summary>
        private static string FindFirstAddressLine(ImmutableArray<string> partsToProcessWithoutZipCode, string secondAddressLine)
        {
            var secondLineParts = AddressParserUtil.SplitIntoParts(secondAddressLine);
            var firstLineParts = partsToProcessWithoutZipCode
                .Where(part => !secondLineParts.CaseInsensitiveContains(part));

            return string.Join(" ", firstLineParts);
        }

        /// <summary>
        /// Merges a left subdivision word followed by any part holding a letter or digit, or any
        /// such part followed by a right subdivision word; "5th" then "Floor" gives "5th Floor". It
        /// reads the last character of first and the first character of second, so both parts must
        /// be non-empty.
        /// </summary>
        private static bool ShouldMergeParts(string first, string second)
        {
            if (char.IsDigit(first[first.Length - 1]) && char.IsDigit(second[0]))
            {
                return false;
            }

            if (IsLeftSubdivision(first)
                && second.Any(char.IsLetterOrDigit))
            {
                return true;
            }

            if (first.Any(char.IsLetterOrDigit)
                && IsRightSubdivision(second))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Mutates and returns the same builder: ["Unit","4","Main"] becomes ["Unit 4","Main"]. The
        /// builder needs at least two entries.
        /// </summary>
        public static ImmutableArray<string>.Builder MergePartsFor(ImmutableArray<string>.Builder partsToProcess)
        {
            var mergedParts = (partsToProcess[0] + " " + partsToProcess[1]);
            partsToProcess.RemoveAt(0);
            partsToProcess[0] = mergedParts;

            return partsToProcess;
        }

        /// <summary>
        /// Output order is fixed: the two lines, City, Country, region, then zip. Country and
        /// region are skipped when their name is empty, even if matched. When no Country was added,
        /// ZipCodeValidator may derive one from the zip value, and it is appended after the zip.
        /// </summary>
        private static ImmutableArray<DerivedValue> AddFinalResults(MatchedData bestMatch, DerivedValue zipCode, string secondAddressLine, string firstAddressLine)
        {
            var builder = ImmutableArray.CreateBuilder<DerivedValue>();
            if (!string.IsNullOrEmpty(firstAddressLine))
            {
                builder.Add(new DerivedValue("Address Line 1", firstAddressLine));
            }

            if (!string.IsNullOrEmpty(secondAddressLine))
            {
                builder.Add(new DerivedValue("Address Line 2", secondAddressLine));
            }

            if (bestMatch.CityMatch.Success)
            {
                builder.Add(new DerivedValue("City", bestMatch.CityMatch.Value.Name));
            }

            if (bestMatch.CountryMatch.Success
                && !string.IsNullOrEmpty(bestMatch.CountryMatch.Value.Name))
            {
                builder.Add(new DerivedValue("Country", bestMatch.CountryMatch.Value.Name));
            }

            if (bestMatch.RegionMatch.Success
                && !string.IsNullOrEmpty(bestMatch.RegionMatch.Value.Name))
            {
                builder.Add(new DerivedValue("State / County / Province", bestMatch.RegionMatch.Value.Name));
            }

            if (!string.IsNullOrEmpty(zipCode.Value))
            {
                builder.Add(zipCode);

                if (!builder.Any(r => r.Name == "Country") && ZipCodeValidator.TryGetCountryForZipCode(zipCode.Value, out var country))
                {
                    builder.Add(new DerivedValue("Country", country));
                }
            }

            return builder.ToImmutable();
        }

        /// <summary>
        /// "district" appears in both lists, so it merges with a neighbouring part on either side;
        /// all comparisons ignore case.
        /// </summary>
        private static bool IsLeftSubdivision(string s) => s.Equals("suite", StringComparison.OrdinalIgnoreCase)
            || s.Equals("unit", StringComparison.OrdinalIgnoreCase)
            || s.Equals("district", StringComparison.OrdinalIgnoreCase);

        private static bool IsRightSubdivision(string s) => s.Equals("floor", StringComparison.OrdinalIgnoreCase)
            || s.Equals("square", StringComparison.OrdinalIgnoreCase)
            || s.Equals("plaza", StringComparison.OrdinalIgnoreCase)
            || s.Equals("district", StringComparison.OrdinalIgnoreCase);
    }
}
