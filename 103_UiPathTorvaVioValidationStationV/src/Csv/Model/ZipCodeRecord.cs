/*
 * Holds one row pairing a country with its zip format string.
 */
namespace UiPath.TorvaVio.ValidationStation.ValueParsing.Csv.Model
{
    internal class ZipCodeRecord
    {
        public string Country { get; set; }
        public string ZipFormat { get; set; }
    }
}
