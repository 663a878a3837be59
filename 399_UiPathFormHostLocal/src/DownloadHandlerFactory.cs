/*
 * Accepts every download the browser starts, opening a save dialog seeded with the suggested file
 * name. When the download finishes, it writes the saved file's path into the page's "filePath"
 * element. Each callback first raises its event so subscribers see the DownloadItem.
 */
namespace UiPath.Form.Host.Local
{
    using CefSharp;
    using System;

    public class DownloadHandlerFactory : IDownloadHandler
    {
        public event EventHandler<DownloadItem> _onBeforeDownloadFired;
        public event EventHandler<DownloadItem> _onDownloadUpdatedFired;

        public void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback)
        {
            _onBeforeDownloadFired?.Invoke(this, downloadItem);
            if (!callback.IsDisposed)
            {
                // The callback is disposed after Continue, and the check skips one that is already
                // disposed.
                using (callback)
                {
                    // Passing true asks CEF to show the save dialog instead of saving without
                    // asking.
                    callback.Continue(downloadItem.SuggestedFileName, true);
                }
            }
        }

        public void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback)
        {
            _onDownloadUpdatedFired?.Invoke(this, downloadItem);
            if (downloadItem.IsComplete)
            {
                string filePath = downloadItem.FullPath;
                // Backslashes become slashes and quotes are escaped so the path fits inside the
                // single-quoted script string: C:\d\a'b.pdf becomes C:/d/a\'b.pdf.
                filePath = filePath.Replace("\\", "/");
                filePath = filePath.Replace("'", "\\'");
                chromiumWebBrowser.ExecuteScriptAsync(string.Format("document.getElementById('filePath').value = '{0}';", filePath));
            }
        }
    }
}
