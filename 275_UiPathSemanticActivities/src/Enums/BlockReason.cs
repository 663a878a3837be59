using System.ComponentModel;

namespace UiPath.Semantic.Activities.Enums;

/// <summary>
/// Why a running execution waits: nothing, a pop-up over the target application, or a browser dialog.
/// </summary>
internal enum BlockReason
{
    [Description("")]
    None,

    [Description("A pop-up window blocks the target application.")]
    Popup,

    [Description("A browser dialog blocks the page.")]
    BrowserDialog
}
