using UiPath.Excel.Contract;
using UiPath.Excel.Model;

namespace UiPath.Excel
{
    /// <summary>
    /// Controls how a new or existing workbook will be opened.
    /// </summary>
    public class WorkbookArguments
    {
        /// <summary>
        /// The workbook path
        /// </summary>
        public string Path { get; set; }
        /// <summary>
        /// Workbook BIFF password
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// Workbook visible on opening
        /// </summary>
        public bool? Visible { get; set; }

        /// <summary>
        /// Controls what objects will be loaded into memory from an xlsx/xlsm source workbook.
        /// </summary>
        public ReadFormattingOptions? ReadFormatting { get; set; }

        /// <summary>
        /// Password to Edit the workbook
        /// </summary>
        public string EditPassword { get; set; }

        /// <summary>
        /// Open the workbook read only. Changing value does not mark workbook dirty.
        /// </summary>
        public bool ReadOnly { get; set; }

        /// <summary>
        /// Resize the window at opening
        /// </summary>
        public ResizeWindowOptions ResizeWindow { get; set; }

        /// <summary>
        /// Microsoft Excel macro setting
        /// </summary>
        public MacroSetting MacroSetting { get; set; }

        /// <summary>
        /// True for a workspace project, False for a workflow project
        /// </summary>
        public bool IsWorkspace {get; set;}

        /// <summary>
        /// Clears Visible, AutoSave and CreateNew, which otherwise default to unset, true and true.
        /// CloseWorkbook and UseFullPathToMatchWorkbook stay true, and ReadOnly stays false.
        /// </summary>
        public static WorkbookArguments AllFlagsToFalse(string path) => new ()
        {
            Path = path, 
            Visible = false, 
            AutoSave = false, 
            CreateNew = false
        };

        /// <summary>
        /// True if the workbook should auto-save at end of activity, false otherwise
        /// </summary>
        public bool AutoSave { get; set; } = true;
        
        /// <summary>
        /// True if the path used to match workbooks should be converted to full path
        /// </summary>
        public bool UseFullPathToMatchWorkbook { get; set; } = true;

        /// <summary>
        /// The logging service
        /// </summary>
        public ILoggingService LoggingService { get; set; }

        /// <summary>
        /// Create a new workbook
        /// </summary>
        public bool CreateNew { get; set; } = true;

        /// <summary>
        /// True if the current workbook should be closed if already open
        /// </summary>
        public bool CloseWorkbook { get; set; } = true;

        /// <summary>
        /// The units and meaning of this value, and whether it is used at all, are decided by the
        /// code that reads UseInstanceCache. Both default to 0 and false.
        /// </summary>
        public int InstanceCachePeriod { get; set; }

        public bool UseInstanceCache { get; set; }

        /// <summary>
        /// The mode for starting Excel.exe 
        /// </summary>
        public ExcelStartMethod ExcelStartMethod { get; set; }

        /// <summary>
        /// Seconds to wait for excel to start (and to terminate after it closes)
        /// </summary>
        public int SecondsToWaitForExcel { get; set; }

        /// <summary>
        /// Denotes the Operation for a specific <see cref="SensitivityLabel"/> for the current workbook.
        /// </summary>
        public ExcelLabelOperation SensitivityOperation { get; set; }

        /// <summary>
        /// Specifies the Sensitivity Label to set on the current workbook
        /// </summary>
        public IExcelLabelObject SensitivityLabel { get; set; }
    }
}
