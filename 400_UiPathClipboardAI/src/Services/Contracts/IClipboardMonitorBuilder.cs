/*
 * Creates a clipboard monitor bound to the given native window handle.
 */
namespace UiPath.ClipboardAI.Services.Contracts;
internal interface IClipboardMonitorBuilder
{
    IClipboardMonitor CreateMonitor(nint hWnd);
}
