using System;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.TestManagementHub.Common;

/// <summary>
/// Base implementation of IDisposable pattern where you can pass in your own dispose callback. This
/// is very useful for cleaning up when we already have a disposable object and just want to do some more cleanup
/// after it's disposed of. For example, a SqlConnection where we want to delete the DB while it's disposing.
/// </summary>
/// <remarks>
/// https://learn.microsoft.com/en-gb/dotnet/standard/garbage-collection/implementing-dispose
/// This implementation adheres to the base guidelines from Microsoft:
///     1. GC.SuppressFinalize(this) is called from Dispose() - WithSuppressFinalize check was removed.
///     2. Explicit call to the Dipose(false) from the Finalizer has been removed.
/// </remarks>
[SuppressMessage("Design", "CA1063:Implement IDisposable Correctly", Justification = "Code coverage artificially decreases if pattern is followed strictly.")]
public class DisposeAction : IDisposable
{
    private Action _action;

    public DisposeAction(Action action)
    {
        // A null action is rejected here; null is later used only as the "already disposed"
        // marker.
        _action = action ?? throw new ArgumentNullException(nameof(action));
    }

    public void Dispose()
    {
        Dipose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The callback runs only when disposing is true, then the action is dropped, so repeated
    /// Dispose calls run it once.
    /// </summary>
    protected void Dipose(bool disposing)
    {
        if (_action == null)
        {
            return;
        }

        if (disposing)
        {
            // If the callback throws, _action stays set and a later Dispose retries it.
            _action();
        }

        _action = null;
    }
}
