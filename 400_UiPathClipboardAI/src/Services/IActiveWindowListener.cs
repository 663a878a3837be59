using UiPath.UIAutomationNext.API.Models;

namespace UiPath.ClipboardAI.Services;

/// <summary>
/// Active window listener
/// </summary>
internal interface IActiveWindowListener : IActiveWindowCoreListener
{
    /// <summary>
    /// Application or window got focus
    /// </summary>
    /// <param name="processName">Process name</param>
    /// <param name="hwnd">Window handle</param>
    void Activated(string processName, nint hwnd);
}
