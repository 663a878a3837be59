/*
 * Walks a chain of wrapped Selenium command executors, following each one's private RealExecutor
 * field, until it reaches the HTTP executor and gives it the system default proxy; otherwise it
 * returns without changing anything.
 */
using System.Net;
using System.Reflection;
using OpenQA.Selenium.Remote;

namespace UiPath.MobileAutomation.Runtime.Extensions
{
    public static class ProxyExtensions
    {
        public static void AllowProxy(this ICommandExecutor commandExecutor)
        {
            while (commandExecutor is not null)
            {
                if (commandExecutor is HttpCommandExecutor httpCommandExecutor)
                {
                    httpCommandExecutor.Proxy = WebRequest.DefaultWebProxy;
                    return;
                }

                // A type without a non-public instance RealExecutor field ends the walk with no
                // proxy set.
                var field = commandExecutor.GetType().GetField("RealExecutor", BindingFlags.NonPublic | BindingFlags.Instance);
                if (field is null)
                {
                    break;
                }

                // A null value, or one that is not an ICommandExecutor, becomes null and ends the
                // loop.
                commandExecutor = field.GetValue(commandExecutor) as ICommandExecutor;
            }
        }
    }
}
