using System;

namespace UiPath.Shared.Events
{
    internal static class EventHandlerExtensions
    {
        public static void SafeInvoke(this EventHandler handler, object sender)
        {
            if (handler == null)
                return;

            foreach (EventHandler subscriber in handler.GetInvocationList())
            {
                try
                {
                    subscriber(sender, EventArgs.Empty);
                }
                catch (Exception e)
                {
                    e.Trace();
                }
            }
        }

        /// <summary>
        /// Calls each subscriber in turn; a subscriber's exception is traced and the others still run.
        /// </summary>
        public static void SafeInvoke<TEventArgs>(this EventHandler<TEventArgs> handler, object sender, TEventArgs args)
        {
            if (handler == null)
                return;

            foreach (EventHandler<TEventArgs> subscriber in handler.GetInvocationList())
            {
                try
                {
                    subscriber(sender, args);
                }
                catch (Exception e)
                {
                    e.Trace();
                }
            }
        }
    }
}
