using System;
using System.Threading.Tasks;

namespace UiPath.TestManagementHub.Common;

/// <summary>
/// Asynchronous IAsyncDisposable implementation where you can pass in your own dispose callback. This
/// is very useful for cleaning up when we already have a disposable object and just want to do some more cleanup
/// after it's disposed of. For example, a SqlConnection where we want to delete the DB while it's disposing.
/// </summary>
public sealed class AsyncDisposeAction : IAsyncDisposable
{
    private Func<Task> _asyncDisposeAction;

    public AsyncDisposeAction(Func<Task> asyncDisposeAction)
    {
        // A null callback is rejected up front so disposal never needs to check for a missing
        // action.
        _asyncDisposeAction = asyncDisposeAction ?? throw new ArgumentNullException(nameof(asyncDisposeAction));
    }

    public async ValueTask DisposeAsync()
    {
        await DisposeAsyncCore();
    }

    /// <summary>
    /// The callback runs at most once: the field is cleared after it completes, so later calls do
    /// nothing.
    /// </summary>
    private async ValueTask DisposeAsyncCore()
    {
        // dispose managed state (managed objects)
        if (_asyncDisposeAction != null)
        {
            // If the callback throws, the field is not cleared and a second DisposeAsync runs it
            // again.
            await _asyncDisposeAction();
        }
        _asyncDisposeAction = null;
    }
}
