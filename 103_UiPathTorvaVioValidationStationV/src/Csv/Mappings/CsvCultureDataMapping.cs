/*
 * Maps three CSV columns onto CultureDataRecord, in the order language code, culture code,
 * language name.
 */
using UiPath.TorvaVio.ValidationStation.ValueParsing.Csv.Model;
using TinyCsvParser.Mapping;

namespace UiPath.TorvaVio.ValidationStation.ValueParsing.Csv.Mappings
{
    internal class CsvCultureDataMapping : CsvMapping<CultureDataRecord>
    {
        public CsvCultureDataMapping()
            : base()
        {
            MapProperty(0, x => x.LanguageCode);
            MapProperty(1, x => x.CultureCode);
            MapProperty(2, x => x.LanguageName);
        }
    }
}
