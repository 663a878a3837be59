/*
 * Cancels, then disposes, a token source on a thread-pool task the caller can await; a null source
 * makes both steps no-ops.
 */
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.MobileAutomation.Extensions
{
    public static class CancellationTokenSourceExtensions
    {
        public static Task CancelAsync(this CancellationTokenSource source)
        {
            return Task.Run(() =>
            {
                source?.Cancel();
                source?.Dispose();
            });
        }
    }
}
