/*
 * Hard-casts a quick handle to IWorkbookQuickHandleInternal; other implementations throw
 * InvalidCastException.
 */
namespace UiPath.Excel
{
    internal static class WorkbookQuickHandleExtensions
    {
        internal static IWorkbookQuickHandleInternal AsInternal(this IWorkbookQuickHandle instance)
        {
            return (IWorkbookQuickHandleInternal)instance;
        }
    }
}
