using System.Linq;
using System.Threading.Tasks;

namespace UiPath.Shared
{
    /// <summary>
    /// An event handler that the raiser awaits.
    /// </summary>
    public delegate Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e);

    public static class AsyncEventHandlerExtensions
    {
        /// <summary>
        /// Runs every subscriber with the arguments; the task ends when all of theirs have ended (at once
        /// when the event has none).
        /// </summary>
        public static Task InvokeAsync<TEventArgs>(this AsyncEventHandler<TEventArgs> handler, object sender, TEventArgs e)
            => handler == null ? Task.CompletedTask : Task.WhenAll(handler.GetInvocationList().Cast<AsyncEventHandler<TEventArgs>>().Select(subscriber => subscriber(sender, e)));
    }
}
