using UiPath.Excel.Activities.Design.Business;
using UiPath.Excel.Activities.Design.Business.AddInCommunication;

namespace UiPath.Excel.Activities.Design.Client
{
    internal class ExcelAddInSession
    {
        public int ProcessId { get; set; }
        
        /// <summary>
        /// Null when the session was opened by process only, without a specific window.
        /// </summary>
        public int? WindowHwnd { get; set; }

        /// <summary>
        /// Assigned by the add-in when selection mode starts; it is the key in the session manager.
        /// </summary>
        public string SessionId { get; set; }

        public ReadRangeMode ReadRangeMode { get; set; }
        
        /// <summary>
        /// This is a .NET wrapper around Excel.
        /// </summary>
        public IDesignTimeExcelWrapper ExcelWrapper { get; set; }

        /// <summary>
        /// This is proxy that communicates with the add-in.
        /// </summary>
        public IExcelAddInWrapper ExcelAddIn { get; set; }
    }
}
