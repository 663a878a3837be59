/*
 * Creates TinyCsvParser parsers that skip the header line and split columns on commas, for
 * whichever record mapping is passed in.
 */
using TinyCsvParser;
using TinyCsvParser.Mapping;

namespace UiPath.TorvaVio.ValidationStation.ValueParsing.Csv
{
    internal static class CsvParserFactory
    {
        public static CsvParser<T> CreateDefaultParser<T>(ICsvMapping<T> csvMapping)
        {
            return new CsvParser<T>(new CsvParserOptions(
                                            true,
                                            ','
                                        ), csvMapping);
        }
    }
}
