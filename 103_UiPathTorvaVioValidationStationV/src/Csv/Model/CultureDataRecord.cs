/*
 * Holds one culture data row as strings: language code, culture code and language name.
 */
namespace UiPath.TorvaVio.ValidationStation.ValueParsing.Csv.Model
{
    internal class CultureDataRecord
    {
        public string LanguageCode { get; set; }
        public string CultureCode { get; set; }
        public string LanguageName { get; set; }
    }
}
