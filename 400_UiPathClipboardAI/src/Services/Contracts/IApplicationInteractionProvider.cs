using UiPath.ClipboardAI.Models;

namespace UiPath.ClipboardAI.Services.Contracts;

/// <summary>
/// Application interaction provider
/// </summary>
internal interface IApplicationInteractionProvider
{
    /// <summary>
    /// Shows toast
    /// </summary>
    Task ShowToastAsync(ShowApplicationToastRequest request);

    /// <summary>
    /// Hides toast
    /// </summary>
    void HideToast();

    /// <summary>
    /// Shows overlay
    /// </summary>

    Task ShowOverlayAsync(AppOverlayInfo overlayInfo);

    /// <summary>
    /// Hides overlay
    /// </summary>
    void HideOverlay();
}
