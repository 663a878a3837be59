/*
 * Reads Excel workbooks: the sheet names of a file, or one sheet as a table.
 */
using System.Collections.Generic;
using System.Data;

namespace UiPath.Studio.Plugin.Workflow.QA.Services.Interfaces
{
    public interface IExcelService
    {
        DataTable GetDataFromExcelSheet(string path, string sheetName);
        
        IEnumerable<string> GetSheetsFromExcelFile(string path);
    }
}
