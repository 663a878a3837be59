using UiPath.Excel.Activities.Business;

namespace UiPath.Excel.Activities.Business
{
    /// <summary>
    /// Shared state that SequenceX publishes under SequenceXScopeTag for its children. Each scope
    /// starts with fresh default workbook options.
    /// </summary>
    internal class SequenceXScope
    {
        /// <summary>
        /// Gets or sets the active process
        /// </summary>
        public IExcelProcess ExcelProcess { get; set; }

        /// <summary>
        /// Gets or sets the workbook default options for the current scope
        /// </summary>
        public WorkbookDefaultOptions WorkbookDefaultOptions { get; set; } = new WorkbookDefaultOptions();
    }
}
