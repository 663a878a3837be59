/*
 * Holds one address data row as strings: country code and name, region code and name, and city.
 */
namespace UiPath.TorvaVio.ValidationStation.ValueParsing.Csv.Model
{
    internal class AddressRecord
    {
        public string CountryCode { get; set; }
        public string CountryName { get; set; }
        public string RegionCode { get; set; }
        public string RegionName { get; set; }
        public string City { get; set; }
    }
}
