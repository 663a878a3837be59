/*
 * Base for request handlers: subclasses supply Handle and a Name(), which becomes their route.
 * AddResponse writes a JSON string as UTF-8 after setting CORS headers for the caller's origin and
 * headers that forbid caching, so every JSON reply carries the same header set.
 */
using System.Text;
using UiPath.BrowserInvocation.Shared.Interfaces;
using UiPath.BrowserInvocation.Shared.Utilities;

namespace UiPath.BrowserInvocation.Shared.Impl
{
    public abstract class RequestHandlerBase : IRequestHandler
    {
        public abstract void Handle(IHttpListenerContext context);
        public abstract string Name();

        /// <summary>
        /// Used to add response to the request
        /// </summary>
        /// <param name="response">a json serialized response to be written as response</param>
        /// <param name="context">the http listener context</param>
        protected virtual void AddResponse(string response, IHttpListenerContext context)
        {
            SetCorsHeader(context);
            SetNoCacheHeader(context);

            // Length is counted in UTF-8 bytes, not characters: "é" is one character but two
            // bytes.
            var bytes = Encoding.UTF8.GetBytes(response);
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private void SetCorsHeader(IHttpListenerContext context)
        {
            var origin = UriHelper.GetOrigin(context.Request.Headers);
            // The origin comes from the Origin header or the Referer's authority. Browsers accept
            // credentials only with a specific origin, not a wildcard.
            context.Response.AddHeader("Access-Control-Allow-Origin", origin);
            context.Response.AddHeader("Access-Control-Allow-Credentials", bool.TrueString.ToLower());
            context.Response.AddHeader("Access-Control-Expose-Headers", "uipathToken");
            context.Response.AddHeader("Access-Control-Allow-Headers", "uipathToken");
            context.Response.AddHeader("Content-Type", "application/json");
        }

        private void SetNoCacheHeader(IHttpListenerContext context)
        {
            context.Response.AppendHeader("Cache-Control", "no-cache, no-store, must-revalidate");
            context.Response.AppendHeader("Pragma", "no-cache");
            context.Response.AppendHeader("Expires", "0");
        }
    }
}
