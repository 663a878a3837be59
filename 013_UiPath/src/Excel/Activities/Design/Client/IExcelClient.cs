/*
 * Each operation targets Excel either by process id with an optional window handle or by workbook
 * path. Add-in sessions open with a ReadRangeMode, return a string key that CloseExcelAddInSession
 * takes, and report their end through ExcelAddInSessionEnded.
 */
namespace UiPath.Excel.Activities.Design.Client
{
    /// <summary>
    /// An abstraction that encapsulates interaction with the Excel instance
    /// </summary>
    public interface IExcelClient: IDisposable
    {
        event EventHandler<ExcelAddInSessionEndedEventArgs> ExcelAddInSessionEnded;

        Task<bool> InstallExcelAddIn();

        string OpenExcelAddInSession(int processId, int? windowHwnd, ReadRangeMode mode);

        void CloseExcelAddInSession(string sessionKey);

        /// <summary>
        /// Reads a rows-by-columns block of cell types starting at startAddress; isR1C1Address
        /// marks the address notation, and sheetName may be null.
        /// </summary>
        CellTypeWrapper[][] ReadCellTypes(int processId, int? windowHwnd, string? sheetName, string startAddress, bool isR1C1Address, int rows, int columns);

        void WriteDataTable(int processId, int? windowHwnd, System.Data.DataTable dataTable, string rangeAddress, WriteDataTableMode mode);

        void WriteDataTable(string worbookFullPath, System.Data.DataTable dataTable, string rangeAddress, WriteDataTableMode mode);

        void PasteDataTable(int processId, int? windowHwnd, System.Data.DataTable dataTable, string rangeAddress, PasteDataTableMode mode);

        void PasteDataTable(string worbookFullPath, System.Data.DataTable dataTable, string rangeAddress, PasteDataTableMode mode);

        ExcelRangeData ReadRange(ReadRangeOptions options);

        ExcelRangeData ReadRange(string worbookFullPath, ReadRangeOptions options);

        /// <summary>
        /// A selected address can come either from the clipboard or from a given Excel window's
        /// selection.
        /// </summary>
        SelectedExcelAddress GetRangeAddressFromClipboard();

        SelectedExcelAddress GetSelectedRangeAddressFromExcelWindow(int processId, int? windowHwnd);
    }
}
