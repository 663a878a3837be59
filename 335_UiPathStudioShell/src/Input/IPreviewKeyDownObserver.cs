using System.Windows.Input;

namespace UiPath.Studio.Shell.Input;

/// <summary>
/// Document-scoped consumer of preview-key input from <see cref="IPreviewKeyDownObserverRegistry"/>.
/// The registry only dispatches to an observer when <see cref="OwnsFocusFor"/> returns true for
/// the source of the event, so implementations can assume the event came from their own document.
/// </summary>
public interface IPreviewKeyDownObserver
{
    /// <summary>
    /// True when this observer's document subtree contains the keyboard focus source of
    /// <paramref name="e"/>. The registry walks every live observer per global PreviewKeyDown
    /// and dispatches to the first match; observers whose document doesn't hold the focus are
    /// skipped and their <see cref="HandlePreviewKeyDown"/> is never invoked.
    /// </summary>
    bool OwnsFocusFor(KeyEventArgs e);

    /// <summary>
    /// Called for each preview-key event the registry routes to this observer's owning document.
    /// Implementations should follow the WPF tunnelling contract: handle (set
    /// <see cref="KeyEventArgs.Handled"/> = true) only when a behaviour was actually invoked.
    /// </summary>
    void HandlePreviewKeyDown(KeyEventArgs e);
}
