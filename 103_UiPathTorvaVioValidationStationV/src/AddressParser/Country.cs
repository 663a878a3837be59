using System.Collections.Immutable;

namespace UiPath.TorvaVio.ValidationStation.ValueParsing.AddressParser
{
    /// <summary>
    /// A reference country with its regions. Parts is split like the input so it can be matched
    /// word by word.
    /// </summary>
    internal struct Country
    {
        public readonly string Name;
        public readonly string Code;
        public readonly ImmutableArray<Region> Regions;
        public readonly ImmutableArray<string> Parts;

        public Country(string name, string code, ImmutableArray<Region> regions)
        {
            Name = name;
            Code = code;
            Regions = regions;
            Parts = AddressParserUtil.SplitIntoParts(name);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
