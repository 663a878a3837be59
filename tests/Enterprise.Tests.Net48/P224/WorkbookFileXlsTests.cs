extern alias P053;

using System;
using System.Data;
using System.IO;
using P053::UiPath.Excel;
using Xunit;

namespace Enterprise.Tests.P224
{
    // The .xls workbook file: the old binary format written and read back without Excel.
    public class WorkbookFileXlsTests : IDisposable
    {
        private readonly string _path = Path.Combine(Path.GetTempPath(), "p224-" + Guid.NewGuid().ToString("N") + ".xls");

        public void Dispose() => File.Delete(_path);

        [Fact]
        public void A_table_written_to_an_xls_file_reads_back_and_appends_below()
        {
            var table = new DataTable();
            table.Columns.Add("Item");
            table.Columns.Add("Price", typeof(double));
            table.Rows.Add("Pen", 1.5);

            using (var workbook = new WorkbookFileXls(_path))
            {
                workbook.SetSheet("Stock", true);
                workbook.WriteRange("B2", table, true);
                workbook.AppendRange(table);
                workbook.WriteCell("D3", "=C3*2");
            }

            using (var workbook = new WorkbookFileXls(_path, false))
            {
                Assert.Equal(new[] { "Stock" }, workbook.GetSheets());
                workbook.SetSheet("Stock");
                var values = workbook.ReadRange("B2:C4", out _);
                Assert.Equal("Item", values[1, 1]);
                Assert.Equal(1.5, values[2, 2]);
                Assert.Equal("Pen", values[3, 1]);
                Assert.Equal("C3*2", workbook.ReadCellFormula("D3"));
                Assert.Equal(new object[] { "Pen", "Pen" }, workbook.ReadEntireColumn("B3"));
            }
        }

        [Fact]
        public void A_missing_sheet_or_file_is_refused_when_creating_is_off()
        {
            Assert.Throws<ArgumentException>(() => new WorkbookFileXls(_path, false));
            using (var workbook = new WorkbookFileXls(_path))
            {
                Assert.Throws<ArgumentException>(() => workbook.SetSheet("Nope"));
            }
        }
    }
}
