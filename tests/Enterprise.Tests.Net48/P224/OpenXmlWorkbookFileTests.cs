extern alias P053;

using System;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using P053::UiPath.Excel;
using Xunit;

namespace Enterprise.Tests.P224
{
    // The design-time reader of a workbook file (Open XML, no Excel): its named items and ranges.
    public class OpenXmlWorkbookFileTests : IDisposable
    {
        private readonly string _path = Path.Combine(Path.GetTempPath(), "p224-" + Guid.NewGuid().ToString("N") + ".xlsx");

        public OpenXmlWorkbookFileTests()
        {
            using (var workbook = new XLWorkbook())
            {
                var sheet = workbook.AddWorksheet("Data");
                sheet.Cell("B2").Value = "Name";
                sheet.Cell("C2").Value = "Age";
                sheet.Cell("D2").Value = "City";
                sheet.Cell("B3").Value = "Ana";
                sheet.Cell("C3").Value = 31;
                sheet.Range("B2:D3").CreateTable("People");
                workbook.AddWorksheet("Other").Cell("A1").Value = 1;
                workbook.DefinedNames.Add("Prices", "Other!$A$1:$A$3");
                workbook.SaveAs(_path);
            }
        }

        public void Dispose() => File.Delete(_path);

        [Fact]
        public void The_file_lists_its_sheets_tables_and_named_ranges()
        {
            using (var file = new OpenXmlWorkbookFile(new SimpleWorkbookFileOptions { FilePath = _path }))
            {
                var items = file.NamedItems.GetNamedItems().ToList();

                Assert.Contains(items, i => i.Type == ExcelNamedItemType.Sheet && i.Name == "Data");
                Assert.Contains(items, i => i.Type == ExcelNamedItemType.Table && i.Name == "People" && i.Address == "B2:D3");
                Assert.Contains(items, i => i.Name == "Prices");
            }
        }

        [Fact]
        public void A_range_reports_its_width_and_first_column_and_an_unknown_sheet_fails()
        {
            using (var file = new OpenXmlWorkbookFile(new SimpleWorkbookFileOptions { FilePath = _path }))
            {
                Assert.Equal(3, file.GetRangeNumberOfColumns("Data", "B2:D9"));
                Assert.Equal(4, file.GetRangeNumberOfColumns("Data", null));
                Assert.Equal("B", file.GetRange("Data", "B2:D3").FirstAddressColumnName);
                Assert.Throws<ArgumentException>(() => file.GetRange("Missing", "A1"));
            }
        }

        [Fact]
        public void A_later_row_of_a_range_carries_its_own_row_in_the_addresses()
        {
            using (var file = new OpenXmlWorkbookFile(new SimpleWorkbookFileOptions { FilePath = _path }))
            {
                var cells = file.NamedItems.ReadRangeRow("Data", "B2:D3", 2).ToList();

                Assert.Equal("Ana", cells[0].Name);
                Assert.Equal(new[] { "B3", "C3", "D3" }, cells.Select(c => c.Address));
            }
        }
    }
}
