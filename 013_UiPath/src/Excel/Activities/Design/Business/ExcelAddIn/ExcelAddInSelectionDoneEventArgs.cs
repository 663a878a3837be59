/*
 * Carries a finished selection back to subscribers: the process, window and session it came from,
 * the sheet-qualified address, and the data read when the session asked for it.
 */
using System;
using System.Data;

namespace UiPath.Excel.Activities.Design.Business.ExcelAddIn
{
    public class ExcelAddInSelectionDoneEventArgs : EventArgs
    {
        public int ProcessId { get; set; }

        public int? WindowHwnd { get; set; }

        public string SessionId { get; set; }

        public string SelectionAddress { get; set; }

        public DataTable SelectionData { get; set; }
    }
}
