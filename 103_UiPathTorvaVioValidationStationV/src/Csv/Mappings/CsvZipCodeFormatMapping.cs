/*
 * Maps a two-column CSV row onto ZipCodeRecord, in the order country, then zip format.
 */
using UiPath.TorvaVio.ValidationStation.ValueParsing.Csv.Model;
using TinyCsvParser.Mapping;

namespace UiPath.TorvaVio.ValidationStation.ValueParsing.Csv.Mappings
{
    internal class CsvZipCodeFormatMapping : CsvMapping<ZipCodeRecord>
    {
        public CsvZipCodeFormatMapping() : base()
        {
            MapProperty(0, x => x.Country);
            MapProperty(1, x => x.ZipFormat);
        }
    }
}
