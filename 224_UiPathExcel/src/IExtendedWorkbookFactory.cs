/*
 * Declares creating an extended workbook, attach-only if asked, from arguments it exposes.
 */
namespace UiPath.Excel;

public interface IExtendedWorkbookFactory
{
    WorkbookArguments WorkbookArguments { get; }
    IExtendedWorkbook Create(bool attachOnly);
}
