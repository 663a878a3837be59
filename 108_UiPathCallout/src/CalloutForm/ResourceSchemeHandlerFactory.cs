/*
 * Serves the callout's embedded web assets to CefSharp for a custom scheme. The browser calls
 * Create for each request, and the URL's path is looked up in a fixed map of resource handlers
 * built from FileResources strings and byte arrays. Paths not in the map get null. The map is
 * static, so each handler object is built once when the class is first used and then returned for
 * every request to that path.
 */
using System.Collections.Generic;
using System.Diagnostics;
using CefSharp;
using UiPath.Callout.Properties;

namespace UiPath.Callout.CalloutForm
{
    public class ResourceSchemeHandlerFactory : ISchemeHandlerFactory
    { 
        /// <summary>
        /// Keys are absolute paths with a leading slash, compared ordinally and case-sensitively,
        /// so /Index.html would not match. Several keys serve the same resource, e.g. both
        /// bootstrap_material.css and bootstrap_materia.css. FromString's second argument is a file
        /// extension used to choose the MIME type, while FromByteArray is given the MIME type
        /// directly.
        /// </summary>
        private static readonly IDictionary<string, IResourceHandler> ResourceDictionary =
            new Dictionary<string, IResourceHandler>
            {
                {"/callout.xaml", ResourceHandler.FromString(FileResources.Callout, ".xaml")},
                {"/index.html", ResourceHandler.FromString(FileResources.index, ".html")},
                {"/bootstrap.css", ResourceHandler.FromString(FileResources.bootstrap_min_css, ".css")},
                {"/formio.js", ResourceHandler.FromString(FileResources.formio_full_min_js, ".js")},
                {"/Label.js", ResourceHandler.FromString(FileResources.Label_js, ".js")},
                {"/formio.css", ResourceHandler.FromString(FileResources.formio_full_min_css, ".css")},
                {"/css/font-awesome.min.css", ResourceHandler.FromString(FileResources.font_awesome_min_css, ".css")},
                {"/bootstrap_material.css", ResourceHandler.FromString(FileResources.bootstrap_materia_css, ".css")},
                {"/ripples.css", ResourceHandler.FromString(FileResources.ripples_css, ".css")},
                {"/bootstrap_materia.css", ResourceHandler.FromString(FileResources.bootstrap_materia_css, ".css")},
                {"/jquery_min.js", ResourceHandler.FromString(FileResources.jquery_3_4_0_min_js, "js")},
                {"/callout.js", ResourceHandler.FromString(FileResources.callout_js, "js")},
                {"/assets/css/themes/cerulean.bootstrap.min.css",ResourceHandler.FromString(FileResources.cerulean_bootstrap_min_css, ".css")},
                {"/assets/css/themes/uipath.bootstrap.min.css", ResourceHandler.FromString(FileResources.uipath_bootstrap_min_css, ".css")},
                {"/assets/css/themes/uipath.custom.css", ResourceHandler.FromString(FileResources.uipath_custom_css, ".css")},
                {"/assets/css/themes/callout-cerulean-white.css", ResourceHandler.FromString(FileResources.callout_cerulean_white_css, ".css")},
                {"/assets/css/themes/callout-cerulean-blue.css", ResourceHandler.FromString(FileResources.callout_cerulean_blue_css, ".css")},
                {"/css/roboto.css", ResourceHandler.FromString(FileResources.roboto_css, ".css")},
                {"/css/custom.css", ResourceHandler.FromString(FileResources.custom_css, ".css")},
                {"/assets/fonts/roboto/KFOmCnqEu92Fr1Mu72xKOzY.woff2", ResourceHandler.FromByteArray(FileResources.KFOmCnqEu92Fr1Mu72xKOzY, "font/woff2")},
                {"/assets/fonts/roboto/KFOmCnqEu92Fr1Mu5mxKOzY.woff2", ResourceHandler.FromByteArray(FileResources.KFOmCnqEu92Fr1Mu5mxKOzY, "font/woff2")},
                {"/assets/fonts/roboto/KFOmCnqEu92Fr1Mu7mxKOzY.woff2", ResourceHandler.FromByteArray(FileResources.KFOmCnqEu92Fr1Mu7mxKOzY, "font/woff2")},
                {"/assets/fonts/roboto/KFOmCnqEu92Fr1Mu4WxKOzY.woff2", ResourceHandler.FromByteArray(FileResources.KFOmCnqEu92Fr1Mu4WxKOzY, "font/woff2")},
                {"/assets/fonts/roboto/KFOmCnqEu92Fr1Mu7WxKOzY.woff2", ResourceHandler.FromByteArray(FileResources.KFOmCnqEu92Fr1Mu7WxKOzY, "font/woff2")},
                {"/assets/fonts/roboto/KFOmCnqEu92Fr1Mu7GxKOzY.woff2", ResourceHandler.FromByteArray(FileResources.KFOmCnqEu92Fr1Mu7GxKOzY, "font/woff2")},
                {"/assets/fonts/roboto/KFOmCnqEu92Fr1Mu4mxK.woff2", ResourceHandler.FromByteArray(FileResources.KFOmCnqEu92Fr1Mu4mxK, "font/woff2")},
                {"/fonts/glyphicons-halflings-regular.woff2", ResourceHandler.FromByteArray(FileResources.glyphicons_halflings_regular4, "font/woff2")},
                {"/fonts/fontawesome-webfont.woff2", ResourceHandler.FromByteArray(FileResources.fontawesome_webfont_woff2, "font/woff2")},
            };
        
        public IResourceHandler Create(IBrowser browser, IFrame frame, string schemeName, IRequest request)
        {
            Trace.WriteLine("Received:" + request.Url);
            // Only the path is used. Scheme, host and query string are ignored, so /index.html?x=1
            // resolves to /index.html. AbsolutePath keeps percent-escapes, so an escaped path only
            // matches a key written the same way.
            var uri = new System.Uri(request.Url);
            string fileName = uri.AbsolutePath;

            Trace.WriteLine("Resolved filename:" + fileName);

            if (ResourceDictionary.TryGetValue(fileName, out var foundResourceHandler))
            {
                return foundResourceHandler;
            }

            // No handler for this path.
            return null;
        }
    }
}
