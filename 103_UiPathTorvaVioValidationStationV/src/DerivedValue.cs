/*
 * Holds one named piece split out of a recognized value, such as the Day of a date or the Last
 * Name of a person, and defines the fixed names and the groups of names each kind of field can
 * produce. The parsers build their results from these constants, so a constant's text is the key
 * callers see for each piece.
 */
using System.Collections.Immutable;

using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.ValidationStation.ValueParsing
{
    /// <summary>
    /// Struct containing parsed / derived properties from a recognized value,
    /// e.g. Day, Month, Year
    /// </summary>
    internal struct DerivedValue
    {
        public const string AddressLine1 = "Address Line 1";
        public const string AddressLine2 = "Address Line 2";
        public const string AddressLine3 = "Address Line 3";
        public const string City = "City";
        public const string StateCountyProvince = "State / County / Province";
        public const string Country = "Country";
        public const string ZipCode = "Zip Postal Code";

        public const string GivenName = "Given Name";
        public const string MiddleName = "Middle Name";
        public const string LastName = "Last Name";

        public const string SimpleValue = "Value";

        public const string Day = "Day";
        public const string Month = "Month";
        public const string Year = "Year";

        /// <summary>
        /// Each array lists the names one kind of field may yield; the date parser adds Year, Month
        /// and Day in that order, not the order shown in DateFields.
        /// </summary>
        public static readonly ImmutableArray<string> AddressFields = ImmutableArray.CreateRange(new[] { AddressLine1, AddressLine2, AddressLine3, City, StateCountyProvince, Country, ZipCode });
        public static readonly ImmutableArray<string> NameFields = ImmutableArray.Create(GivenName, MiddleName, LastName);
        public static readonly ImmutableArray<string> NumericFields = ImmutableArray.Create(SimpleValue);
        public static readonly ImmutableArray<string> DateFields = ImmutableArray.Create(Day, Month, Year);

        public readonly string Name;
        public readonly string Value;

        public DerivedValue(string name, string value)
        {
            // Only the name is checked; Value is stored exactly as given.
            Check.NotEmpty(name, nameof(name));
            Name = name;
            Value = value;
        }
    }
}
