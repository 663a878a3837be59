/*
 * Serves the fixed consent-window PNG from Resources under the route ConsentWindow.png. It sets
 * type and length before writing, because headers go out on the first write.
 */
using UiPath.BrowserInvocation.Shared.Impl;
using UiPath.BrowserInvocation.Shared.Interfaces;

namespace UiPath.BrowserInvocation.Shared.RequestHandlers
{
    public class ConsentWindowImageHandler : RequestHandlerBase
    {
        private readonly string _path = "ConsentWindow.png";

        public override void Handle(IHttpListenerContext context)
        {
            context.Response.ContentType = "image/png";
            context.Response.ContentLength64 = Resources.ConsentWindowImage.Length;
            context.Response.OutputStream.Write(Resources.ConsentWindowImage, 0, Resources.ConsentWindowImage.Length);
        }

        public override string Name()
        {
            return _path;
        }
    }
}
