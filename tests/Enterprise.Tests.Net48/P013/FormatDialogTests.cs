extern alias P013;
extern alias P053;

using System;
using P013::UiPath.Excel.Activities.Design.Business;
using P053::UiPath.Excel;
using P053::UiPath.Excel.Activities.Business;
using Xunit;

namespace Enterprise.Tests.P013
{
    /// <summary>
    /// The format dialogs (WPF, not run here) read the step's format into these view models and
    /// write back what they build.
    /// </summary>
    public class FormatDialogTests
    {
        [Fact]
        public void The_format_dialog_writes_back_the_format_it_read_keeping_only_its_own_fields()
        {
            var read = FormatOptionsViewModel.FromICellFormat(new CurrencyFormat { Currency = "€", SetAtTheEnd = true, DecimalPlaces = 1, UseThousandSeparator = true });
            Assert.Equal((CellFormat.Currency, "€", true, 1, true), (read.Format, read.Currency, read.CurrencySymbolAtTheEnd, read.DecimalPlaces, read.UseSeparator));
            Assert.Equal("#,##0.0[$€]", read.CustomFormat);

            var written = Assert.IsType<CurrencyFormat>(read.ToICellFormat());
            Assert.Equal("#,##0.0[$€]", written.ToExcelString(ExcelFormatParameters.DefaultParameters));

            read.Format = CellFormat.Percentage;
            var percentage = Assert.IsType<PercentageFormat>(read.ToICellFormat());
            Assert.Equal("0.0%", percentage.ToExcelString(ExcelFormatParameters.DefaultParameters));
        }

        [Fact]
        public void A_step_without_a_format_opens_on_general_and_an_unknown_format_is_refused()
        {
            var empty = FormatOptionsViewModel.FromICellFormat(null);
            Assert.Equal((CellFormat.General, 2, "$", DateType.Short, TimeType.HoursMinutesSeconds), (empty.Format, empty.DecimalPlaces, empty.Currency, empty.DateFormat, empty.TimeFormat));
            Assert.IsType<GeneralFormat>(empty.ToICellFormat());

            empty.Format = (CellFormat)99;
            Assert.Throws<NotSupportedException>(() => empty.ToICellFormat());

            var alignment = AlignmentOptionsViewModel.FromAlignmentOptions(null);
            Assert.Equal((ExcelRangeHorizontalAlignment.xlHAlignGeneral, ExcelRangeVerticalAlignment.xlVAlignBottom, false),
                (alignment.HorizontalAlignment, alignment.VerticalAlignment, alignment.WrapText));
        }
    }
}
