using System.Activities;

namespace UiPath.Excel.Activities.API
{
    /// <summary>
    /// Finds the workbook that the enclosing Excel Application Scope hands to its body.
    /// </summary>
    public static class WorkbookExtensions
    {
        /// <summary>
        /// The workbook of the nearest enclosing scope, read from the scope's body argument
        /// (named <see cref="ExcelApplicationScope.WorkbookScopePropertyTag"/>); null outside a scope.
        /// </summary>
        public static WorkbookApplication GetWorkbookApplication(this WorkflowDataContext dataContext)
        {
            var property = dataContext.GetProperties()[ExcelApplicationScope.WorkbookScopePropertyTag];
            return property?.GetValue(dataContext) as WorkbookApplication;
        }
    }
}
