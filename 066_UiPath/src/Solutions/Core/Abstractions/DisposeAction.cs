/*
 * Runs a given callback when disposed. Interlocked.Exchange clears the stored action atomically,
 * so repeated or concurrent Dispose calls invoke it at most once.
 */
namespace UiPath.Solutions.Core.Abstractions;

public sealed class DisposeAction : IDisposable
{
    private Action _action;

    public DisposeAction(Action action)
    {
        _action = action ?? throw new ArgumentNullException(nameof(action));
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        var action = Interlocked.Exchange(ref _action, null);
        if (action is null)
        {
            return;
        }

        if (disposing)
        {
            action();
        }

        _action = null;
    }
}
