/*
 * Selects the operation to run: Excel add-in setup or Office interop repair.
 */
namespace UiPath.Integration.OfficeExtensions.Utils
{
    internal enum ExecutionType
    {
        ExcelAddin,
       
        RepairOfficeInterop,
    }
}
