/*
 * Per-selection state that the session manager stores under its SessionId: the target Excel
 * process and window, whether data is read on completion, and the workbook and add-in wrappers
 * that are disposed when the session ends.
 */
using UiPath.Excel.Activities.Design.Business.AddInCommunication;

namespace UiPath.Excel.Activities.Design.Business.ExcelAddIn
{
    internal class ExcelAddInSession
    {
        public int ProcessId { get; set; }

        public int? WindowHwnd { get; set; }

        public string SessionId { get; set; }

        public bool ReadData { get; set; }

        public IDesignTimeExcelWrapper ExcelWrapper { get; set; }

        public IExcelAddInWrapper ExcelAddIn { get; set; }
    }
}
