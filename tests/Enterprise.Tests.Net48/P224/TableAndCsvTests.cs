extern alias P053;

using System.Data;
using System.IO;
using System.Text;
using P053::UiPath.CSV;
using P053::UiPath.Excel;
using Xunit;

namespace Enterprise.Tests.P224
{
    // Building a DataTable from a read range, and the CSV read/write jobs.
    public class TableAndCsvTests
    {
        private static object[,] OneBased(object[,] values)
        {
            var rows = values.GetLength(0);
            var cols = values.GetLength(1);
            var result = (object[,])System.Array.CreateInstance(typeof(object), new[] { rows, cols }, new[] { 1, 1 });
            for (var r = 0; r < rows; r++)
                for (var c = 0; c < cols; c++)
                    result[r + 1, c + 1] = values[r, c];
            return result;
        }

        [Fact]
        public void The_first_row_names_the_columns_and_trailing_blank_rows_are_trimmed()
        {
            var data = OneBased(new object[,] { { "A", "B" }, { 1d, "x" }, { null, " " } });

            var table = data.MakeDataTable(true, 2, 3, true);

            Assert.Equal(new[] { "A", "B" }, new[] { table.Columns[0].ColumnName, table.Columns[1].ColumnName });
            Assert.Single(table.Rows);
            Assert.Equal("1", table.Rows[0][0]);
        }

        [Fact]
        public void Repeated_header_names_are_numbered_only_when_allowed()
        {
            var data = OneBased(new object[,] { { "Name", "Name" }, { 1d, 2d } });

            var table = data.MakeDataTableGeneric(true, 2, 2, false, true, true);
            Assert.Equal("Name (2)", table.Columns[1].ColumnName);
            Assert.Equal(2d, table.Rows[0][1]);

            Assert.Throws<DuplicateNameException>(() => data.MakeDataTableGeneric(true, 2, 2, false, true, false));
        }

        [Fact]
        public void A_table_written_as_csv_reads_back_with_its_headers()
        {
            var table = new DataTable();
            table.Columns.Add("City");
            table.Columns.Add("Note");
            table.Rows.Add("Cluj", "a;b");
            var path = Path.GetTempFileName();
            try
            {
                CSVHelper.WriteCSV(path, table, DelimitatorOptions.Semicolon, true, Encoding.UTF8, true);

                var read = CSVHelper.ReadCSV(path, DelimitatorOptions.Semicolon, true, Encoding.UTF8);

                Assert.Equal("City", read.Columns[0].ColumnName);
                Assert.Equal("a;b", read.Rows[0]["Note"]);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void A_csv_row_longer_than_the_first_is_rejected_with_its_line()
        {
            var path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, "a,b\n1,2\n1,2,3\n");

                var error = Assert.Throws<CsvParseException>(() => CSVHelper.ReadCSV(path, DelimitatorOptions.Comma, true, Encoding.UTF8));
                Assert.Equal(3, error.FailedLine);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void Appending_to_a_csv_that_starts_with_a_plus_keeps_its_text()
        {
            var path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, "+40 721,Ana\r\n");
                var table = new DataTable();
                table.Columns.Add("Phone");
                table.Columns.Add("Name");
                table.Rows.Add("+40 722", "\u0218tefan");

                CSVHelper.AppendCSV(path, table, DelimitatorOptions.Comma, Encoding.Default);

                Assert.Contains("\u0218tefan", File.ReadAllText(path, Encoding.UTF8), System.StringComparison.Ordinal);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
