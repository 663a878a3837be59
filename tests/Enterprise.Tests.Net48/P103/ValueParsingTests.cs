using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.Linq;
using UiPath.TorvaVio.ValidationStation.ValueParsing;
using UiPath.TorvaVio.ValidationStation.ValueParsing.AddressParser;
using UiPath.TorvaVio.ValidationStation.ValueParsing.NumberParser;
using Xunit;

namespace Enterprise.Tests.P103
{
    public class ValueParsingTests
    {
        private static Dictionary<string, string> Fields(ImmutableArray<DerivedValue> values) =>
            values.ToDictionary(v => v.Name, v => v.Value);

        [Fact]
        public void Names_of_two_or_three_words_are_split_and_others_are_not()
        {
            Assert.Equal(new[] { ("Given Name", "Ada"), ("Last Name", "Lovelace") },
                NameFieldsParser.Parse("Ada Lovelace").Select(v => (v.Name, v.Value)));
            Assert.Equal(new[] { "John", "Ronald", "Tolkien" }, NameFieldsParser.Parse("John Ronald  Tolkien").Select(v => v.Value));
            Assert.Empty(NameFieldsParser.Parse("Plato"));
            Assert.Empty(NameFieldsParser.Parse("a b c d"));
        }

        [Fact]
        public void Dates_are_read_by_the_given_format_then_the_language_then_the_common_formats()
        {
            Assert.Equal(new Dictionary<string, string> { ["Year"] = "2020", ["Month"] = "4", ["Day"] = "3" },
                Fields(DateFieldsParser.Parse("03.04.2020", null, "dd.MM.yyyy")));

            Assert.Equal(new Dictionary<string, string> { ["Year"] = "2020", ["Month"] = "5", ["Day"] = "7" },
                Fields(DateFieldsParser.Parse("7 mai 2020", "fra", null)));

            // Without a format or a known language the common formats take March 4 before April 3.
            Assert.Equal(new Dictionary<string, string> { ["Year"] = "2020", ["Month"] = "3", ["Day"] = "4" },
                Fields(DateFieldsParser.Parse("03 04 2020", "xyz", null)));
            Assert.Equal(new Dictionary<string, string> { ["Year"] = "2016", ["Month"] = "9", ["Day"] = "6" },
                Fields(DateFieldsParser.Parse("6th of September, 2016", null, null)));
            Assert.Equal(new Dictionary<string, string> { ["Year"] = "2016", ["Month"] = "9", ["Day"] = "6" },
                Fields(DateFieldsParser.Parse("06 Sept 2016", null, null)));
            Assert.Equal(new Dictionary<string, string> { ["Year"] = "2021", ["Month"] = "11" },
                Fields(DateFieldsParser.Parse("November 2021", null, null)));

            Assert.Empty(DateFieldsParser.Parse("no date here", "eng", null));
            Assert.Empty(DateFieldsParser.Parse("  ", "eng", null));
        }

        [Theory]
        [InlineData("1,234", "eng", "1234.00")]
        [InlineData("1.222,5", null, "1222.50")]
        [InlineData("-1.222,5", null, "-1222.50")]
        [InlineData("12'5", null, "")]
        [InlineData("0.12345", null, "0.12345")]
        [InlineData("(-42)", null, "-42.00")]
        [InlineData("two hundred forty five", "eng", "245.00")]
        [InlineData("5 million", "eng", "5000000.00")]
        [InlineData("$ 12 €", null, "")]
        [InlineData("", null, "")]
        public void Numbers_are_read_from_digits_and_words(string text, string language, string expected)
        {
            // The value is written in the current culture: two decimals unless it has more.
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                var value = Assert.Single(NumberFieldsParser.ParseDerivedFields(text, language));
                Assert.Equal("Value", value.Name);
                Assert.Equal(expected, value.Value);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Percent_and_currency_marks_are_kept_beside_the_number()
        {
            var percent = NumberFieldsParser.Parse("15 percent");
            Assert.Equal(15, percent.Value);
            Assert.True(percent.IsPercent);

            var currency = NumberFieldsParser.Parse("usd 300");
            Assert.Equal(300, currency.Value);
            Assert.True(currency.IsCurrency);
        }

        [Fact]
        public void An_address_is_split_into_lines_city_region_country_and_postal_code()
        {
            var fields = Fields(AddressFieldsParser.Parse("1 Main Street, Suite 5, Seattle, WA 98101, USA"));

            Assert.Equal("1 Main Street", fields["Address Line 1"]);
            Assert.Equal("Suite 5", fields["Address Line 2"]);
            Assert.Equal("Seattle", fields["City"]);
            Assert.Equal("Washington", fields["State / County / Province"]);
            Assert.Equal("98101", fields["Zip Postal Code"]);
            Assert.Equal("United States of America", fields["Country"]);
        }

        [Fact]
        public void A_city_of_several_countries_is_settled_by_the_region_or_the_postal_code()
        {
            var texas = Fields(AddressFieldsParser.Parse("12 Oak Road, Paris, TX 75460"));
            Assert.Equal("Paris", texas["City"]);
            Assert.Equal("Texas", texas["State / County / Province"]);
            Assert.Equal("United States", texas["Country"]);
            Assert.Equal("75460", texas["Zip Postal Code"]);

            var unknownCity = Fields(AddressFieldsParser.Parse("PO Box 77 Nowhere 010101"));
            Assert.Equal("PO Box 77", unknownCity["Address Line 2"]);
            Assert.Equal("010101", unknownCity["Zip Postal Code"]);
            Assert.Equal("Romania", unknownCity["Country"]);
            Assert.False(unknownCity.ContainsKey("City"));
        }

        [Fact]
        public void Postal_codes_are_checked_against_the_country_format()
        {
            Assert.True(ZipCodeValidator.IsValidZipCode("United Kingdom", "SW1A 1AA"));
            Assert.False(ZipCodeValidator.IsValidZipCode("United States", "SW1A 1AA"));
            Assert.False(ZipCodeValidator.IsValidZipCode("Atlantis", "12345"));
            Assert.False(ZipCodeValidator.TryGetCountryForZipCode("12345", out var shared));
            Assert.Equal(string.Empty, shared);
            Assert.True(ZipCodeValidator.TryGetCountryForZipCode("M5V 2T6", out var canada));
            Assert.Equal("Canada", canada);
        }
    }
}
