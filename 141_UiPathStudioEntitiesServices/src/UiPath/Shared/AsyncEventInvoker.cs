using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace UiPath.Shared
{
    public static class AsyncEventInvoker
    {
        /// <summary>
        /// Awaits each subscriber in turn; a subscriber that throws is traced and the others still
        /// run (also as an extension of the event: handler.SafeInvokeAsync(sender, args)).
        /// </summary>
        public static async Task SafeInvokeAsync<TEventArgs>(this AsyncEventHandler<TEventArgs> handler, object sender, TEventArgs args)
        {
            if (handler == null)
            {
                return;
            }

            foreach (AsyncEventHandler<TEventArgs> subscriber in handler.GetInvocationList())
            {
                try
                {
                    await subscriber(sender, args);
                }
                catch (Exception e)
                {
                    Trace.TraceError(e.ToString());
                }
            }
        }
    }
}
