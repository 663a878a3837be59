/*
 * Serves files from the web app folder for requests on the local scheme. CefSharp calls Create for
 * each request. Create checks the scheme and the request, strips the optional URL prefix, then
 * URL-decodes the path and resolves it against the root. It streams the file only when the
 * resolved path lies under the root and exists. A bad scheme, a null request or an exception while
 * opening gives 400, and any other miss gives 404.
 */
using System;
using System.IO;
using System.Net;

using UiPath.TorvaVio.Host.Local.Infrastructure.Properties;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Host.Local.Infrastructure.Handlers
{
    using System.Diagnostics;

    using CefSharp;

    /// <summary>
    /// Custom scheme handler factory
    /// </summary>
    internal class LocalSchemeHandlerFactory : ISchemeHandlerFactory
    {
        internal const string SchemeName = "local";
        private readonly string _urlPrefix;
        private readonly string _webAppRoot;

        /// <summary>
        /// Creates a handler for custom URLs
        /// </summary>
        /// <param name="webAppRoot">Web application directory path</param>
        /// <param name="urlPrefix">URL prefix the custom scheme handler will respond to</param>
        internal LocalSchemeHandlerFactory(string webAppRoot, string urlPrefix = "")
        {
            Check.NotEmpty(webAppRoot, nameof(webAppRoot));

            this._urlPrefix = urlPrefix;
            this._webAppRoot = webAppRoot;
        }

        public IResourceHandler Create(IBrowser browser, IFrame frame, string schemeName, IRequest request)
        {
            // The scheme name is compared case-insensitively, and a null name is rejected before
            // that comparison.
            if (schemeName == null || !schemeName.Equals(SchemeName, StringComparison.OrdinalIgnoreCase))
            {
                Trace.TraceError("SchemeName " + schemeName + " does not match the expected SchemeName of local.");

                return ResourceHandler.ForErrorMessage(
                                                       Resources.InvalidRequestErrorMessage,
                                                       HttpStatusCode.BadRequest);
            }

            if (request == null)
            {
                Trace.TraceError("Invalid request");

                return ResourceHandler.ForErrorMessage("Invalid Request", HttpStatusCode.BadRequest);
            }

            var relativePath = this.ExtractResourceRelativePath(request);
            var pathOnDisk = this.GetPathOnDisk(relativePath);

            try
            {
                // GetFullPath has already collapsed any ".." segments, and the root is normalized
                // to end in exactly one separator, so "C:\app" does not also match "C:\app2\x" and
                // paths that climb out of the root fail this test.
                if (pathOnDisk.StartsWith(
                        this._webAppRoot.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar,
                        StringComparison.OrdinalIgnoreCase) &&
                    File.Exists(pathOnDisk))
                {
                    var mimeType = ResourceHandler.GetMimeType(Path.GetExtension(pathOnDisk));
                    return ResourceHandler.FromStream(File.OpenRead(pathOnDisk), mimeType, false);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError($"Exception trying to load resource from: {pathOnDisk}, {ex}");
                return ResourceHandler.ForErrorMessage(
                                                       Resources.InvalidRequestErrorMessage,
                                                       HttpStatusCode.BadRequest);
            }

            Trace.TraceError("Requested file not found: " + pathOnDisk);
            return ResourceHandler.ForErrorMessage(
                                                   string.Format(Resources.FileNotFoundErrorMessage, pathOnDisk),
                                                   HttpStatusCode.NotFound);
        }

        private string GetPathOnDisk(string uriAbsolutePath)
        {
            // Example: root "C:\app" and path "/css/a%20b.css" decode to "/css/a b.css", lose the
            // leading slash, and resolve to "C:\app\css\a b.css".
            return Path.GetFullPath(Path.Combine(this._webAppRoot, WebUtility.UrlDecode(uriAbsolutePath).TrimStart('/', '\\')));
        }

        private string ExtractResourceRelativePath(IRequest request)
        {
            var uri = new Uri(request.Url);

            // With prefix "/vs", path "/vs/index.html" becomes "/index.html"; a path not starting
            // with the prefix is used as is, and the comparison is case-sensitive.
            var path = string.IsNullOrEmpty(this._urlPrefix) || !uri.AbsolutePath.StartsWith(this._urlPrefix)
                ? uri.AbsolutePath
                : uri.AbsolutePath.Substring(this._urlPrefix.Length);

            // The path is empty only when the prefix matches the whole path, and in that case the
            // request maps to index.html.
            if (string.IsNullOrEmpty(path))
            {
                path = "index.html";
            }

            return path;
        }
    }
}
