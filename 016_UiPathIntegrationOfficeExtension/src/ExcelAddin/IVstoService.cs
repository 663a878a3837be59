/*
 * Reports whether a suitable VSTO runtime is present on the machine.
 */
namespace UiPath.Integration.OfficeExtensions.ExcelAddin
{
    internal interface IVstoService
    {
        bool CheckVstoRuntime();
    }
}
