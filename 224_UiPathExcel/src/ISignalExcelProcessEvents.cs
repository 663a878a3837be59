/*
 * Declares notifications for when an Excel process with a given id is created or ends.
 */
namespace UiPath.Excel;

internal interface ISignalExcelProcessEvents
{
    void ExcelProcessCreated(int processId);
    void ExcelProcessEnded(int processId);
}
