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
    }

    public interface IWebBrowser
    {
        IBrowser GetBrowser();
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
        public Stream Stream { get; private set; }
        public string MimeType { get; private set; }

        public static ResourceHandler FromString(string text, string fileExtension) =>
            new ResourceHandler { Stream = new MemoryStream(Encoding.UTF8.GetBytes(text ?? "")), MimeType = fileExtension };

        public static ResourceHandler FromByteArray(byte[] data, string mimeType) =>
            new ResourceHandler { Stream = new MemoryStream(data ?? new byte[0]), MimeType = mimeType };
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
}
