using System.Threading;

namespace System.Activities.DesignViewModels;

/// <summary>
/// Represents a System.IDisposable that executes an Action exactly once during
/// the first call to the Dispose method.
/// </summary>
internal sealed class Disposable : IDisposable
{
    /// <summary>
    /// Has no action, so disposing it never does anything.
    /// </summary>
    public static readonly IDisposable Empty = new Disposable(null);

    private Action? _action;

    public Disposable(Action? action)
    {
        _action = action;
    }

    public void Dispose()
    {
        // all threads can call dispose at the same time - only let the first do the actual dispose action.
        Interlocked.Exchange(ref _action, null)?.Invoke();
    }
}
