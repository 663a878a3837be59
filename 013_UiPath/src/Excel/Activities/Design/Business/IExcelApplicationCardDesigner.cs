/*
 * Declares a designer contract with a single bool-returning SelectTemplate call.
 */
namespace UiPath.Excel.Activities.Design.Business
{
    internal interface IExcelApplicationCardDesigner
    {
        bool SelectTemplate();
    }
}
