extern alias P053;

using System.Linq;
using P053::UiPath.Excel;
using P053::UiPath.Excel.Helpers;
using Xunit;

namespace Enterprise.Tests.P224
{
    // The address rules the range operations rest on: A1 and R1C1 ranges, whole rows and columns.
    public class ExcelAddressParserTests
    {
        [Fact]
        public void An_a1_range_gives_its_corners_and_width_after_the_sheet_name()
        {
            var range = ExcelAddressParser.ParseRangeA1Address("'My Sheet'!$B$2:D5");

            Assert.Equal(2, range.TopRow);
            Assert.Equal(5, range.BottomRow);
            Assert.Equal("B", range.LeftCol);
            Assert.Equal(3, range.GetNumberOfColumns());
            Assert.False(range.IsCellAddress());
            Assert.Equal("B2:D5", range.ToStringAddress());
        }

        [Fact]
        public void Row_and_column_only_addresses_span_the_whole_sheet_width_or_height()
        {
            var rows = ExcelAddressParser.ParseRangeA1Address("3:5");
            Assert.True(rows.IsFullRowsAddress());
            Assert.Equal("A", rows.LeftCol);
            Assert.Equal("XFD", rows.RightCol);

            var columns = ExcelAddressParser.ParseRangeA1Address("B:C");
            Assert.True(columns.IsFullColumnsAddress());
            Assert.Equal(1048576, columns.BottomRow);

            Assert.True(ExcelAddressParser.ParseRangeA1Address("A1:XFD1048576").IsWholeSheetAddress());
        }

        [Fact]
        public void An_r1c1_range_reads_back_in_a1_form()
        {
            var range = ExcelAddressParser.ParseRangeR1C1Address("Sheet1!r4c3:R4C5");

            Assert.Equal("C4:E4", range.ToStringAddress());
            Assert.True(range.IsSingleRow());
            Assert.True(ExcelAddressParser.ParseRangeA1Address("B4").TopLeftCornerInRange(ExcelAddressParser.ParseRangeA1Address("B2:D5")));
            Assert.False(ExcelAddressParser.ParseRangeA1Address("E4").TopLeftCornerInRange(ExcelAddressParser.ParseRangeA1Address("B2:D5")));
        }

        [Fact]
        public void An_r1c1_range_over_several_columns_is_not_a_single_cell()
        {
            var range = ExcelAddressParser.ParseRangeR1C1Address("R4C3:R4C5");

            Assert.Equal((3, 5), (range.LeftColIndex, range.RightColIndex));
            Assert.False(range.IsCellAddress());
        }

        [Fact]
        public void A_whole_column_area_beside_a_cell_area_spans_every_row()
        {
            var rows = ExcelUtilities.GetRowTuple("$A:$C,$A$2:$B$5").Select(r => (r.Start, r.End));

            Assert.Equal(new[] { (1, 1048576), (2, 5) }, rows);
        }
    }
}
