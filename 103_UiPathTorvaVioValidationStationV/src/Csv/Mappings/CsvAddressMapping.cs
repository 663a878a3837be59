/*
 * Maps the five columns of an address data row onto AddressRecord, in the order country code,
 * country name, region code, region name, city.
 */
using UiPath.TorvaVio.ValidationStation.ValueParsing.Csv.Model;
using TinyCsvParser.Mapping;

namespace UiPath.TorvaVio.ValidationStation.ValueParsing.Csv.Mappings
{
    internal class CsvAddressMapping : CsvMapping<AddressRecord>
    {
        public CsvAddressMapping() : base()
        {
            MapProperty(0, x => x.CountryCode);
            MapProperty(1, x => x.CountryName);
            MapProperty(2, x => x.RegionCode);
            MapProperty(3, x => x.RegionName);
            MapProperty(4, x => x.City);
        }
    }
}
