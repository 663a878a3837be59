/*
 * Declares creation of an ISimpleWorkbookFile from options and a design-time Excel process
 * initializer.
 */
namespace UiPath.Excel.Activities.Design.Services
{
    internal interface ISimpleWorkbookFileFactory
    {
        ISimpleWorkbookFile Create(SimpleWorkbookFileOptions options, IDesignTimeExcelProcessInitializer excelInitializer);
    }
}
