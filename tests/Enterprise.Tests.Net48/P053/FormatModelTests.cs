extern alias P053;

using P053::UiPath.Excel;
using P053::UiPath.Excel.Activities.Business;
using Xunit;

namespace Enterprise.Tests.P053
{
    // The number formats that Format Range writes to Excel, built from the workbook's separators.
    public class FormatModelTests
    {
        private static readonly ExcelFormatParameters Separators = ExcelFormatParameters.DefaultParameters;

        [Fact]
        public void A_number_format_takes_the_thousands_separator_and_the_decimal_places()
        {
            Assert.Equal("0", new NumberFormat().ToExcelString(Separators));
            Assert.Equal("#,##0.000", new NumberFormat { UseThousandSeparator = true, DecimalPlaces = 3 }.ToExcelString(Separators));
            Assert.Equal("0.0%", new PercentageFormat { DecimalPlaces = 1 }.ToExcelString(Separators));
        }

        [Fact]
        public void A_currency_symbol_goes_before_the_number_unless_set_at_the_end()
        {
            var currency = new CurrencyFormat { Currency = "€", DecimalPlaces = 2 };
            Assert.Equal("[$€]#.00", currency.ToExcelString(Separators));
            Assert.Equal(CellFormat.Currency, currency.FormatType);

            currency.SetAtTheEnd = true;
            Assert.Equal("#.00[$€]", currency.ToExcelString(Separators));
        }
    }
}
