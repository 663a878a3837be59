using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Windows.Input;

namespace UiPath.Studio.Shell.Input;

/// <summary>
/// Immutable, lock-free <see cref="IPreviewKeyDownObserverRegistry"/> backed by an <see cref="ImmutableArray{T}"/>.
/// Dispatch iterates a read-only snapshot; registration/disposal swaps in a new array with
/// <see cref="ImmutableInterlocked.Update{T}(ref System.Collections.Immutable.ImmutableArray{T}, System.Func{System.Collections.Immutable.ImmutableArray{T},T,System.Collections.Immutable.ImmutableArray{T}},T)"/>,
/// so a dispose racing a dispatch never tears the array.
/// </summary>
internal sealed class PreviewKeyDownObserverRegistry : IPreviewKeyDownObserverRegistry
{
    private ImmutableArray<IPreviewKeyDownObserver> _observers = ImmutableArray<IPreviewKeyDownObserver>.Empty;

    public IDisposable Register(IPreviewKeyDownObserver observer)
    {
        // The markup pass of the build does not see the polyfill's static extensions: checked here.
        if (observer is null)
        {
            throw new ArgumentNullException(nameof(observer));
        }

        // The Update call retries the add until no concurrent swap interferes. Registering the
        // same observer twice adds it twice.
        ImmutableInterlocked.Update(ref _observers, static (list, o) => list.Add(o), observer);
        return new Subscription(this, observer);
    }

    public bool Dispatch(KeyEventArgs e)
    {
        // This iterates the snapshot taken at loop start. Registrations or disposals during
        // dispatch only affect later events.
        foreach (var observer in _observers)
        {
            try
            {
                // Only the first observer that owns focus gets the event. Later ones are skipped
                // even if the event stays unhandled.
                if (!observer.OwnsFocusFor(e)) continue;
                observer.HandlePreviewKeyDown(e);
                return e.Handled;
            }
            catch (Exception ex)
            {
                Trace.TraceError($"[PreviewKeyDownObserverRegistry] {observer.GetType().FullName} threw: {ex}");
            }
        }
        return false;
    }

    private sealed class Subscription : IDisposable
    {
        private readonly PreviewKeyDownObserverRegistry _registry;
        private readonly IPreviewKeyDownObserver _observer;
        private bool _disposed;

        public Subscription(PreviewKeyDownObserverRegistry registry, IPreviewKeyDownObserver observer)
        {
            _registry = registry;
            _observer = observer;
        }

        public void Dispose()
        {
            // The flag keeps a second Dispose from removing another registration of the same
            // observer instance.
            if (_disposed) return;
            _disposed = true;
            // Remove drops only the first matching entry, so each subscription undoes exactly one
            // registration.
            ImmutableInterlocked.Update(ref _registry._observers, static (list, o) => list.Remove(o), _observer);
        }
    }
}
