/*
 * Excel operations: detecting Excel, registering the add-in with an install-or-repair result,
 * removing it, ending Excel processes and dropping it from the inclusion list.
 */
namespace UiPath.Integration.OfficeExtensions.ExcelAddin
{
    internal interface IExcelAppService
    {
        bool IsExcelnstalled();
        AddInRegisterBehavior RegisterExcelAddIn( string studioPath, bool isRepairOnly, bool addToInclusionList = true );
        void RemoveExcelAddIn(string studioPath);
        void KillExcelProcesses();
        void RemoveAddInFromInclusionList(string studioPath);
    }
}
