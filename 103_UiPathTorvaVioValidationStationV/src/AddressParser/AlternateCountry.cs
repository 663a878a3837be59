/*
 * Pairs a country's usual name and code with a second name and code. CountryMatcher uses these
 * pairs to add extra spellings, for example "United States of America" with code "USA".
 */
namespace UiPath.TorvaVio.ValidationStation.ValueParsing.AddressParser
{
    internal struct AlternateCountry
    {
        internal AlternateCountry(string name, string code, string alternateName, string alternateCode)
        {
            this.Name = name;
            this.Code = code;
            this.AlternateName = alternateName;
            this.AlternateCode = alternateCode;
        }

        public readonly string Name;
        public readonly string Code;
        public readonly string AlternateName;
        public readonly string AlternateCode;
    }
}
