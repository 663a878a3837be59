using System.Collections.Generic;
using System.Data;

namespace UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces
{
    /// <summary>
    /// Reads and writes the workbooks that the plug-in imports (test data variations) and exports
    /// (the activities list): sheets as tables whose first row holds the column names.
    /// </summary>
    public interface IExcelService
    {
        IEnumerable<string> GetSheetsFromExcelFile(string filePath);

        DataTable GetDataFromExcelSheet(string filePath, string sheetName);

        /// <summary>Writes the table as the workbook's one sheet (named after the table), replacing the file.</summary>
        void WriteDataToExcelFile(string filePath, DataTable data);
    }
}
