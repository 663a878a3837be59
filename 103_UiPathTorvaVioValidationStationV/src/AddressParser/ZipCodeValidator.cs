/*
 * Validates postal codes against per-country regular expressions, read once from an embedded
 * gzip-compressed CSV keyed by country name. HasZipCode tells whether a country has a usable
 * format. IsValidZipCode tests a candidate against that country's pattern, and
 * TryGetCountryForZipCode finds the single country whose pattern accepts a code.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Reflection;
using TinyCsvParser;
using UiPath.TorvaVio.Utils;
using Check = UiPath.TorvaVio.Utils.Check;

namespace UiPath.TorvaVio.ValidationStation.ValueParsing.AddressParser
{
    internal static class ZipCodeValidator
    {
        /// <summary>
        /// Keys use the default ordinal, case-sensitive string comparison, so callers must pass
        /// country names spelled as in the data, as ZipCodeExtractor does with Country.Name.
        /// </summary>
        private static readonly ImmutableDictionary<string, string> s_zipCodeFormatsByCountry = ReadEmbeddedData();

        public static bool IsValidZipCode(string country, string possibleZipCode)
        {
            Check.NotNull(country, nameof(country));
            Check.NotNull(possibleZipCode, nameof(possibleZipCode));

            // An unknown country gives false rather than an error.
            return s_zipCodeFormatsByCountry.TryGetValue(country, out var format) &&
                   ZipCodeMatchesFormat(possibleZipCode, format);
        }

        public static bool HasZipCode(string country)
        {
            return s_zipCodeFormatsByCountry.ContainsKey(country);
        }

        public static bool TryGetCountryForZipCode(string zipCode, out string country)
        {
            var potentialCountries = new List<string>();
            foreach (var pair in s_zipCodeFormatsByCountry)
            {
                if (ZipCodeMatchesFormat(zipCode, pair.Value))
                {
                    potentialCountries.Add(pair.Key);
                }
            }

            // A code accepted by several formats, or by none, yields false and an empty country.
            if (potentialCountries.Count == 1)
            {
                country = potentialCountries[0];
                return true;
            }
            country = string.Empty;
            return false;
        }

        private static bool ZipCodeMatchesFormat(string zipCode, string format)
        {
            // No anchors are added here, so the pattern can match anywhere in the text unless the
            // format itself anchors it; case is ignored.
            return Regex.IsMatch(zipCode, format, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        }

        private static ImmutableDictionary<string, string> ReadEmbeddedData()
        {
            var resourceFilename = typeof(ZipCodeValidator).Namespace + ".ZipCodeFormats.csv.gz";
            using (var resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceFilename))
            {
                Check.Condition(resourceStream != null, "Unable to find {0} resource file", resourceFilename);

                using (var gZipStream = new System.IO.Compression.GZipStream(resourceStream, System.IO.Compression.CompressionMode.Decompress))
                {
                    var parser = Csv.CsvParserFactory.CreateDefaultParser<Csv.Model.ZipCodeRecord>(new Csv.Mappings.CsvZipCodeFormatMapping());
                    // Rows are read lazily, so the loop below must finish before the streams
                    // close.
                    var entries = parser.ReadFromStream(gZipStream, System.Text.Encoding.UTF8).Select(r => r.Result);

                    var builder = ImmutableDictionary.CreateBuilder<string, string>();
                    foreach (var zipCode in entries)
                    {
                        // Rows with a blank format are left out, so HasZipCode is false for those
                        // countries.
                        if (!string.IsNullOrWhiteSpace(zipCode.ZipFormat))
                            builder.Add(zipCode.Country, zipCode.ZipFormat);
                    }

                    return builder.ToImmutable();
                }
            }
        }
    }
}
