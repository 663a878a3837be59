/*
 * Takes the username from the principal that Windows authentication set on the request; any
 * missing link in the chain gives null.
 */
using UiPath.BrowserInvocation.Shared.Interfaces;

namespace UiPath.BrowserInvocation.Shared.Impl.UserIdentity
{
    public class WindowsIntergratedProtocolIdentity : IUserIdentity
    {
        public string Username(IHttpListenerContext context)
        {
            return context?.User?.Identity?.Name;
        }
    }
}
