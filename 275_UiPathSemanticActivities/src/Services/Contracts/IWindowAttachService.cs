using System.Drawing;
using UiPath.Semantic.Activities.Enums;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Services.Contracts;

/// <summary>
/// Places the program's helper windows on a UI node (or the active screen) and keeps them there.
/// </summary>
internal interface IWindowAttachService
{
    /// <summary>Attaches the window to the node, at the given area when one is given; false when it can't.</summary>
    Task<bool> AttachNodeAsync(IntPtr windowHandle, IUiNodeX node, Rectangle? area, AttachNodeMode mode);

    void AttachToActiveScreen(IntPtr windowHandle);
}
