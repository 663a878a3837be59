/*
 * Gives a worksheet handle by sheet name. The name is validated first, then set on the workbook as
 * its sheet. The handle's column count is read from the worksheet operations only after that
 * switch.
 */
namespace UiPath.Excel.Activities.QuickHandle
{
    internal class WorksheetIndexer : WorkbookQuickHandlePart, IWorksheetIndexer
    {
        internal WorksheetIndexer(IQuickHandleParent parent) : base(parent)
        { }
        
        public WorksheetQuickHandle this[string name]
        {
            get
            {
                ExcelValidation.ThrowIfSheetNameInvalid(name);
                var workbook = Parent.GetWorkbook();
                ((Workbook)workbook).SetSheet(name, true);
                var worksheetOperations = workbook.WorksheetOperations;
                return new WorksheetQuickHandle(Parent, name, worksheetOperations.TotalColumns);
            }
        }
    }
}
