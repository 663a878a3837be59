/*
 * Public surface for Excel add-in work: installing the add-in, starting a range selection whose
 * result arrives through SelectionDone, writing a DataTable to a sheet-qualified range, and
 * closing a session by id.
 */
using System;
using System.Data;
using System.Threading.Tasks;

namespace UiPath.Excel.Activities.Design.Business.ExcelAddIn
{
    public interface IExcelAddInProxy : IDisposable
    {
        event EventHandler<ExcelAddInSelectionDoneEventArgs> SelectionDone;

        Task<bool> InstallExcelAddIn();

        string OpenRangeSelection(int processId, int? windowHwnd, bool readData);

        void WriteDataTable(int processId, int? windowHwnd, DataTable dataTable, string rangeAddress, bool append);

        void CloseSession(string sessionKey);
    }
}
