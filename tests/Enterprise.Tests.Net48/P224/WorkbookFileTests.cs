extern alias P053;

using System;
using System.Data;
using System.IO;
using P053::UiPath.Excel;
using P053::UiPath.Excel.Encryption;
using Xunit;

namespace Enterprise.Tests.P224
{
    // The workbook-file jobs: an .xlsx written and read back without Excel, also password-protected
    // (the agile encryption inside an OLE compound file).
    public class WorkbookFileTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "p224-" + Guid.NewGuid().ToString("N"));

        public WorkbookFileTests() => Directory.CreateDirectory(_folder);

        public void Dispose() => Directory.Delete(_folder, true);

        private static DataTable People()
        {
            var table = new DataTable();
            table.Columns.Add("Name");
            table.Columns.Add("Age", typeof(int));
            table.Rows.Add("Ana", 31);
            table.Rows.Add("Bo", 42);
            return table;
        }

        [Fact]
        public void A_table_written_with_headers_reads_back_from_the_saved_file()
        {
            var path = Path.Combine(_folder, "people.xlsx");
            using (var workbook = new WorkbookFile(path))
            {
                workbook.SetSheet("Data", true);
                workbook.WriteRange("B2", People(), true);
            }

            using (var workbook = new WorkbookFile(path, null, false))
            {
                workbook.SetSheet("Data", false);
                var values = workbook.ReadRange("B2:C4", out var isWholeRange);
                Assert.False(isWholeRange);
                Assert.Equal(3, values.GetLength(0));
                Assert.Equal("Name", values[1, 1]);
                Assert.Equal("Ana", values[2, 1]);
                Assert.Equal(42d, values[3, 2]);
                Assert.Equal("Bo", workbook.ReadCell<string>("B4"));
            }
        }

        [Fact]
        public void Appending_starts_below_the_used_range_in_its_first_column()
        {
            var path = Path.Combine(_folder, "append.xlsx");
            using (var workbook = new WorkbookFile(path))
            {
                workbook.SetSheet("Data", true);
                workbook.WriteRange("B2", People(), true);
                workbook.AppendRange(People());

                var values = workbook.ReadRange("B5:C6", out _);
                Assert.Equal("Ana", values[1, 1]);
                Assert.Equal(42d, values[2, 2]);
            }
        }

        [Fact]
        public void A_single_cell_address_reads_to_the_end_of_the_used_range()
        {
            var path = Path.Combine(_folder, "whole.xlsx");
            using (var workbook = new WorkbookFile(path))
            {
                workbook.SetSheet("Data", true);
                workbook.WriteRange("A1", People(), true);

                var values = workbook.ReadRange("A2", out var isWholeRange);
                Assert.True(isWholeRange);
                Assert.Equal(2, values.GetLength(0));
                Assert.Equal(2, values.GetLength(1));
            }
        }

        [Fact]
        public void A_workbook_with_a_password_is_saved_encrypted_and_opens_only_with_the_password()
        {
            var path = Path.Combine(_folder, "secret.xlsx");
            using (var workbook = new WorkbookFile(path, "s3cret!"))
            {
                workbook.SetSheet("Data", true);
                workbook.WriteRange("A1", People(), true);
            }

            Assert.True(OfficeCryptography.IsEncrypted(path));
            using (var workbook = new WorkbookFile(path, "s3cret!", false))
            {
                workbook.SetSheet("Data", false);
                Assert.Equal("Ana", workbook.ReadCell<string>("A2"));
            }

            Assert.Throws<ArgumentException>(() => new WorkbookFile(path, "wrong", false));
            Assert.Throws<ArgumentNullException>(() => new WorkbookFile(path, null, false));
        }

        [Fact]
        public void A_plain_workbook_is_no_compound_file_and_refuses_a_password()
        {
            var path = Path.Combine(_folder, "plain.xlsx");
            using (var workbook = new WorkbookFile(path))
            {
                workbook.SetSheet("Data", true);
                workbook.WriteCell("A1", "x");
            }

            Assert.False(OfficeCryptography.IsEncrypted(path));
            Assert.Throws<ArgumentException>(() => new WorkbookFile(path, "pw", false));
        }

        [Fact]
        public void A_missing_file_is_not_created_when_creating_is_off()
        {
            Assert.Throws<ArgumentException>(() => new WorkbookFile(Path.Combine(_folder, "none.xlsx"), null, false));
        }
    }
}
