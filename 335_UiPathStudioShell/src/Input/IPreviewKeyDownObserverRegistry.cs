using System;
using System.Windows.Input;

namespace UiPath.Studio.Shell.Input;

/// <summary>
/// Routes preview-key events from the window's single
/// <c>UIElement.PreviewKeyDownEvent</c> handler to the open documents that registered an observer.
/// </summary>
public interface IPreviewKeyDownObserverRegistry
{
    /// <summary>
    /// Adds an observer to the dispatch list and returns a <see cref="IDisposable"/> that removes
    /// it. Dispose is idempotent.
    /// </summary>
    IDisposable Register(IPreviewKeyDownObserver observer);

    /// <summary>
    /// Walks the observer list asking each <see cref="IPreviewKeyDownObserver.OwnsFocusFor"/> for
    /// a match; on the first hit calls <see cref="IPreviewKeyDownObserver.HandlePreviewKeyDown"/>
    /// and returns the event's final <see cref="KeyEventArgs.Handled"/> state. Exceptions from
    /// individual observers are traced and swallowed so one broken observer doesn't silence the
    /// rest of the shell.
    /// </summary>
    bool Dispatch(KeyEventArgs e);
}
