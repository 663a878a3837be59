/*
 * Loads a fixed list of language-to-culture code pairs from a gzip-compressed CSV embedded in the
 * assembly, once, when the class is first used, and hands out the same immutable array on every
 * call. DateFieldsParser turns the list into a lookup from language code to culture name.
 */
using System.Collections.Immutable;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using TinyCsvParser;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.ValidationStation.ValueParsing.Csv;
using UiPath.TorvaVio.ValidationStation.ValueParsing.Csv.Mappings;
using UiPath.TorvaVio.ValidationStation.ValueParsing.Csv.Model;

namespace UiPath.TorvaVio.ValidationStation.ValueParsing
{
    internal struct CultureData
    {
        public readonly string LanguageCode;
        public readonly string CultureCode;

        public CultureData(string language, string cultureCode)
        {
            LanguageCode = language;
            CultureCode = cultureCode;
        }
    }

    internal static class CultureDataProvider
    {
        /// <summary>
        /// Filled by the static initializer, so the resource is read and decompressed at most once
        /// per process, and any failure there surfaces on first use of the class.
        /// </summary>
        private static readonly ImmutableArray<CultureData> s_cultureData = ReadEmbeddedData();

        public static ImmutableArray<CultureData> GetCultureData()
        {
            return s_cultureData;
        }

        private static ImmutableArray<CultureData> ReadEmbeddedData()
        {
            // The resource name is the class's namespace followed by CultureData.csv.gz, so moving
            // the class to another namespace changes the name looked up.
            var resourceName = typeof(CultureDataProvider).Namespace + ".CultureData.csv.gz";

            using (var resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            {
                Check.Condition(resourceStream != null, "Unable to find {0} resource file", resourceName);
                using (var gZipStream = new GZipStream(resourceStream, CompressionMode.Decompress))
                {
                    return CsvParserFactory
                        .CreateDefaultParser(new CsvCultureDataMapping())
                        .ReadFromStream(gZipStream, Encoding.UTF8)
                        .Select(r => new CultureData(r.Result.LanguageCode, r.Result.CultureCode))
                        .ToImmutableArray();
                }
            }
        }
    }
}
