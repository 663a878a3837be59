/*
 * Serves as the base for objects that reach their workbook through a parent handle. Parent can be
 * replaced through SetParent, and MetadataOps fetches the workbook through Parent on every access.
 */
namespace UiPath.Excel
{
    using System.ComponentModel;
    using UiPath.Excel.Contract;

    [Browsable(false)]
    public abstract class WorkbookQuickHandlePart
    {
        internal IQuickHandleParent Parent { get; private set; }

        /// <summary>
        /// Each access goes through Parent.GetWorkbook(), which may open or recreate the workbook.
        /// </summary>
        protected IWorkbookMetadataOperations MetadataOps => Parent.GetWorkbook().MetadataOperations;

        protected WorkbookQuickHandlePart(IQuickHandleParent parent)
        {
            this.Parent = parent;
        }

        protected internal void SetParent(IQuickHandleParent parent)
        {
            this.Parent = parent;
        }
    }
}
