/*
 * Contract for creating an extended workbook from stored workbook arguments, either by attaching
 * or by opening.
 */
using UiPath.Excel.Activities;
using UiPath.Excel.Helpers;
using UiPath.Excel.Helpers.ExcelAttach;

namespace UiPath.Excel
{
    public interface IExtendedWorkbookFactory
    {
        WorkbookArguments WorkbookArguments { get; }
        IExtendedWorkbook Create(bool attachOnly);
    }
}
