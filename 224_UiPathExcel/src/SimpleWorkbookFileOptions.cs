namespace UiPath.Excel
{
    /// <summary>
    /// A class designed for opening Excel Workbooks
    /// </summary>
    public class SimpleWorkbookFileOptions
    {
        /// <summary>
        /// Gets or sets the path to the Excel Workbook
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// Gets or sets the password for the Excel Workbook
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets the edit password for the Excel Workbook
        /// </summary>
        public string EditPassword { get; set; }

        /// <summary>
        /// Sets how the workbook file is connected to.
        /// </summary>
        public WorkbookFileConnectionType ConnectionType { get; set; }

        /// <summary>
        /// Start settings passed on when the spreadsheet application has to be started.
        /// </summary>
        public ExcelStartOptions ExcelStartOptions { get; set; }
    }
}
