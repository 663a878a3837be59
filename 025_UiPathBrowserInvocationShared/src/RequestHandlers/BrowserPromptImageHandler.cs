/*
 * Serves a PNG prompt image, picked by the request's user agent, under the route
 * BrowserPrompt.png. HttpListenerBase registers this handler for every listener.
 */
using UiPath.BrowserInvocation.Shared.Impl;
using UiPath.BrowserInvocation.Shared.Interfaces;

namespace UiPath.BrowserInvocation.Shared.RequestHandlers
{
    public class BrowserPromptImageHandler : RequestHandlerBase
    {
        private readonly string _path = "BrowserPrompt.png";

        public override void Handle(IHttpListenerContext context)
        {
            // A missing request or user agent becomes an empty string and so gets the fallback
            // image.
            var image = GetImage(context.Request?.UserAgent ?? string.Empty);
            context.Response.ContentType = "image/png";
            context.Response.ContentLength64 = image.Length;
            context.Response.OutputStream.Write(image, 0, image.Length);
        }

        public override string Name()
        {
            return _path;
        }

        private byte[] GetImage(string userAgent)
        {
            // Checks run in order, and Chrome is never tested: any agent that matches none of the
            // checks, including an empty one, gets the Chrome image.
            if (userAgent.Contains("Trident") || userAgent.Contains("MSIE"))
                return Resources.BrowserPrompt_IE;
            else if (userAgent.Contains("Edge"))
                return Resources.BrowserPrompt_Edge;
            else if (userAgent.Contains("Firefox"))
                return Resources.BrowserPrompt_Firefox;

            return Resources.BrowserPrompt_Chrome;
        }
    }
}
