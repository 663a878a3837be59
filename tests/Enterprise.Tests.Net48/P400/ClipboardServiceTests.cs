extern alias P084;

using P084::UiPath.Semantic.Activities.Models;
using P084::UiPath.Semantic.Activities.Services;
using UiPath.ClipboardAI.Services;
using Xunit;

namespace Enterprise.Tests.P400
{
    /// <summary>Cells copied from Excel: the link names the workbook, its sheet and range; the cells come as CSV.</summary>
    public class ClipboardServiceTests
    {
        [Fact]
        public void An_excel_link_gives_the_workbook_path_without_brackets_the_sheet_and_the_range_and_the_cells_read_as_csv()
        {
            var link = ClipboardService.ParseExcelLink("Excel\0C:\\Dir\\[Book 1.xlsx]Sales\0R1C1:R2C2\0\0");

            Assert.Equal("C:\\Dir\\Book 1.xlsx", link.WorkbookPath);
            Assert.Equal("Sales", link.SheetName);
            Assert.Equal("R1C1:R2C2", link.Range);
            var cells = CsvData.ReadFromString("Name,Amount\r\n\"Doe, J\",12\r\n");
            Assert.Equal(new[] { "Doe, J", "12" }, cells.Lines[1]);
            Assert.Equal(2, cells.ColumnCount);
        }

        [Theory]
        [InlineData("Word\0C:\\Dir\\[Book1.xlsx]Sheet1\0R1C1")]
        [InlineData("Excel\0C:\\Dir\\Book1.xlsx\0R1C1")]
        [InlineData("Excel\0C:\\Dir\\[Book1.xlsx]Sheet1")]
        [InlineData(null)]
        public void A_link_of_another_program_or_form_is_none(string text) => Assert.Null(ClipboardService.ParseExcelLink(text));

        /// <summary>The Excel range that a multi-page copy names (the wizard refuses the copy for one that doesn't read).</summary>
        [Theory]
        [InlineData("'My Sheet'!$A$1:C4", "My Sheet", "$A$1:C4")]
        [InlineData("Sheet1!B7", "Sheet1", "B7")]
        [InlineData("A1:C4", null, null)]
        [InlineData("Sheet1!A1:", null, null)]
        [InlineData("!A1", null, null)]
        public void A_sheet_range_reads_its_sheet_and_address_and_other_text_leaves_the_address_as_it_was(string text, string sheet, string address)
        {
            var range = default(SheetRangeAddress);

            Assert.Equal(sheet != null, SheetRangeAddress.TryParse(text, ref range));
            Assert.Equal(sheet, range?.SheetName);
            Assert.Equal(address, range?.Address);
        }
    }
}
