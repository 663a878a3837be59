using UiPath.UIAutomationNext.Activities.Triggers;
using UiPath.UIAutomationNext.API.Models;

namespace UiPath.ClipboardAI.Services;

/// <summary>
/// Active browser tab listener
/// </summary>
internal interface IActiveBrowserTabListener : IActiveWindowCoreListener
{
    /// <summary>
    /// Browser tab got focus
    /// </summary>
    /// <param name="args"></param>
    void TabActivated(TabActivatedArgs args);
}
