/*
 * Adapts an HttpListenerContext to IHttpListenerContext by wrapping its request and response and
 * copying its User principal once, so dispatch and handlers depend only on the interfaces. User is
 * null unless the listener authenticated the request.
 */
using System.Net;
using UiPath.BrowserInvocation.Shared.Interfaces;

namespace UiPath.BrowserInvocation.Shared.Impl
{
    public class HttpListenerContextWrapper : IHttpListenerContext
    {
        public IHttpListenerRequest Request { get; set; }
        public IHttpListenerResponse Response { get; set; }

        public System.Security.Principal.IPrincipal User { get; set; }

        public HttpListenerContextWrapper(HttpListenerContext context)
        {
            Request = new HttpListenerRequestWrapper(context.Request);
            Response = new HttpListenerResponseWrapper(context.Response);
            User = context.User;
        }
    }
}
