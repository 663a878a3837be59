/*
 * A ribbon step view that returns the native handles of its components.
 */
namespace UiPath.ClipboardAI.Controls.Ribbon.Contracts;
internal interface IRibbonStepWithComponentsView
{
    IEnumerable<nint> GetComponentsHandles();
}
