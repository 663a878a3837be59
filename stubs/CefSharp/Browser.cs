// Stand-in for the browser library's browser, frame, request and resource types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace CefSharp
{
    public interface IRequest
    {
        string Url { get; }
    }

    public interface IFrame
    {
        void ExecuteJavaScriptAsync(string code);
    }

    public interface IBrowser
    {
        IFrame FocusedFrame { get; }
        IFrame MainFrame { get; }
    }

    public interface IWebBrowser
    {
        IBrowser GetBrowser();
    }

    public static class WebBrowserExtensions
    {
        /// <summary>Runs the script in the page's main frame without waiting for it.</summary>
        public static void ExecuteScriptAsync(this IWebBrowser browser, string script) =>
            browser.GetBrowser().MainFrame.ExecuteJavaScriptAsync(script);

        /// <summary>Sends the script to the main frame; no page runs here, so it answers no result.</summary>
        public static System.Threading.Tasks.Task<JavascriptResponse> EvaluateScriptAsync(this IWebBrowser browser, string script)
        {
            browser.ExecuteScriptAsync(script);
            return System.Threading.Tasks.Task.FromResult(new JavascriptResponse { Success = false, Message = "No page is loaded." });
        }
    }

    public class JavascriptResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public object Result { get; set; }
    }

    public interface IResourceHandler
    {
    }

    public interface ISchemeHandlerFactory
    {
        IResourceHandler Create(IBrowser browser, IFrame frame, string schemeName, IRequest request);
    }

    /// <summary>A response body and its mime type.</summary>
    public class ResourceHandler : IResourceHandler
    {
        private static readonly IDictionary<string, string> MimeTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".html", "text/html" }, { ".htm", "text/html" }, { ".js", "text/javascript" }, { ".css", "text/css" },
            { ".json", "application/json" }, { ".xaml", "application/xaml+xml" }, { ".png", "image/png" },
            { ".jpg", "image/jpeg" }, { ".gif", "image/gif" }, { ".svg", "image/svg+xml" }, { ".woff", "font/woff" },
            { ".woff2", "font/woff2" }, { ".txt", "text/plain" },
        };

        public Stream Stream { get; private set; }
        public string MimeType { get; private set; }

        /// <summary>The mime type of a file extension ("application/octet-stream" when unknown).</summary>
        public static string GetMimeType(string extension)
        {
            if (string.IsNullOrEmpty(extension))
                return "application/octet-stream";
            if (!extension.StartsWith("."))
                extension = "." + extension;
            return MimeTypes.TryGetValue(extension, out var mimeType) ? mimeType : "application/octet-stream";
        }

        public int StatusCode { get; private set; } = 200;

        /// <summary>An HTML page holding the message, answered with the status code.</summary>
        public static ResourceHandler ForErrorMessage(string error, System.Net.HttpStatusCode statusCode) =>
            new ResourceHandler { Stream = new MemoryStream(Encoding.UTF8.GetBytes("<html><body><h1>" + System.Net.WebUtility.HtmlEncode(error) + "</h1></body></html>")), MimeType = "text/html", StatusCode = (int)statusCode };

        public static ResourceHandler FromStream(Stream stream, string mimeType, bool autoDisposeStream) =>
            new ResourceHandler { Stream = stream, MimeType = mimeType };

        public static ResourceHandler FromString(string text, string fileExtension) =>
            new ResourceHandler { Stream = new MemoryStream(Encoding.UTF8.GetBytes(text ?? "")), MimeType = GetMimeType(fileExtension) };

        public static ResourceHandler FromByteArray(byte[] data, string mimeType, string fileExtension = null) =>
            new ResourceHandler { Stream = new MemoryStream(data ?? new byte[0]), MimeType = mimeType ?? GetMimeType(fileExtension) };

        /// <summary>Opens the file now; a missing file throws.</summary>
        public static ResourceHandler FromFilePath(string filePath, string mimeType, bool autoDisposeStream = false) =>
            new ResourceHandler { Stream = File.OpenRead(filePath), MimeType = mimeType };
    }

    public class DownloadItem
    {
        public string SuggestedFileName { get; set; }
        public string FullPath { get; set; }
        public bool IsComplete { get; set; }
    }

    public interface IBeforeDownloadCallback : IDisposable
    {
        bool IsDisposed { get; }
        void Continue(string downloadPath, bool showDialog);
    }

    public interface IDownloadItemCallback : IDisposable
    {
    }

    public interface IDownloadHandler
    {
        void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback);
        void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback);
    }

    public class LoadingStateChangedEventArgs : EventArgs
    {
        public LoadingStateChangedEventArgs(bool isLoading) => IsLoading = isLoading;
        public bool IsLoading { get; }
    }

    /// <summary>The objects a page may call, by name.</summary>
    public class JavascriptObjectRepository
    {
        public IDictionary<string, object> Objects { get; } = new Dictionary<string, object>();

        public void Register(string name, object objectToBind, bool isAsync) => Objects[name] = objectToBind;
    }

    public enum CefMenuCommand
    {
        NotFound = -1,
    }

    [Flags]
    public enum CefEventFlags
    {
        None = 0,
    }

    public interface IContextMenuParams
    {
    }

    public interface IMenuModel
    {
        bool Clear();
    }

    public interface IRunContextMenuCallback
    {
    }

    public interface IContextMenuHandler
    {
        void OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model);
        bool OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags);
        void OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame);
        bool RunContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback);
    }

    public enum KeyType
    {
        RawKeyDown,
        KeyUp,
        Char,
    }

    public interface IKeyboardHandler
    {
        bool OnPreKeyEvent(IWebBrowser browserControl, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey, ref bool isKeyboardShortcut);
        bool OnKeyEvent(IWebBrowser browserControl, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey);
    }
}
