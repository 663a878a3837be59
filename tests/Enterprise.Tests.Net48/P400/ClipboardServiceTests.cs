extern alias P084;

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
    }
}
