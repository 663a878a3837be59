using System.Collections.Generic;
using System.Data;
using System.Linq;
using ClosedXML.Excel;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Shared.Excel
{
    /// <summary>
    /// The workbooks read and written through ClosedXML: a sheet's first used row names the columns and
    /// each later row is a record, read as text.
    /// </summary>
    public class ExcelService : IExcelService
    {
        public IEnumerable<string> GetSheetsFromExcelFile(string filePath)
        {
            using var workbook = new XLWorkbook(filePath);
            return workbook.Worksheets.Select(sheet => sheet.Name).ToList();
        }

        public DataTable GetDataFromExcelSheet(string filePath, string sheetName)
        {
            using var workbook = new XLWorkbook(filePath);
            var sheet = workbook.Worksheet(sheetName);
            var table = new DataTable(sheetName);
            var range = sheet.RangeUsed();
            if (range == null)
            {
                return table;
            }

            var rows = range.RowsUsed().ToList();
            foreach (var cell in rows[0].Cells())
            {
                table.Columns.Add(cell.GetString());
            }

            foreach (var row in rows.Skip(1))
            {
                var values = new object[table.Columns.Count];
                for (var column = 0; column < values.Length; column++)
                {
                    values[column] = row.Cell(column + 1).GetString();
                }

                table.Rows.Add(values);
            }

            return table;
        }

        public void WriteDataToExcelFile(string filePath, DataTable data)
        {
            using var workbook = new XLWorkbook();
            var sheetName = string.IsNullOrEmpty(data.TableName) ? "Sheet1" : data.TableName;
            workbook.Worksheets.Add(data, sheetName);
            workbook.SaveAs(filePath);
        }
    }
}
