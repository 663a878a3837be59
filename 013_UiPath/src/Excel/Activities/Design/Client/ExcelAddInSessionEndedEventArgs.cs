/*
 * Carries the end of an Excel add-in selection session: its result, chosen address and range data,
 * plus its process, window and session IDs.
 */
using System;

namespace UiPath.Excel.Activities.Design.Client
{
    public class ExcelAddInSessionEndedEventArgs : EventArgs
    {
        public ExcelAddInSessionResult Result { get; set; }

        public SelectedExcelAddress SelectedAddress { get; set; }

        public ExcelRangeData RangeData { get; set; }

        public int ProcessId { get; set; }

        public int? WindowHwnd { get; set; }

        public string SessionId { get; set; }
    }
}
