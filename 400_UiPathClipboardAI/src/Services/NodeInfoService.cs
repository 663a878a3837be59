/*
 * Finds the local file path shown by a UI node, either a file open in a PDF viewer or a local PDF
 * or image file opened in a browser. The node's application name and browser URL are read through
 * the driver, and the URL must pass the URL filter. The PDF viewer is asked first, and the local
 * file URL is only the fallback. Every failed step returns null.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Models;

namespace UiPath.ClipboardAI.Services
{
    internal class NodeInfoService : INodeInfoService
    {
        private readonly IDriverService _driverService;
        private readonly IUrlFilterService _urlFilterService;
        private readonly IPdfViewerService _pdfViewerService;
        private readonly IFileSystemService _fileSystemService;

        public NodeInfoService(IDriverService driverService, IUrlFilterService urlFilterService, IPdfViewerService pdfViewerService, IFileSystemService fileSystemService)
        {
            _driverService = driverService;
            _urlFilterService = urlFilterService;
            _pdfViewerService = pdfViewerService;
            _fileSystemService = fileSystemService;
        }

        public async Task<string?> GetNodeFilePathAsync(IUiNodeX? node, CancellationToken token)
        {
            if (node == null)
            {
                return null;
            }

            var processName = _driverService.GetAttribute<string>(node, UiNodeAttribute.Application);

            return await ProcessNodeFilePathAsync(node, processName, token);
        }

        private async Task<string?> ProcessNodeFilePathAsync(IUiNodeX node, string? processName, CancellationToken token)
        {
            if (node == null)
            {
                return null;
            }

            NBrowserType browserType = _driverService.GetBrowserType(node);
            // An Undefined browser type returns null, while None means a non-browser application,
            // which continues with a null URL.
            if (browserType == NBrowserType.Undefined)
            {
                return null;
            }

            var url = browserType != NBrowserType.None
                ? _driverService.GetAttribute<string>(
                    _driverService.GetBrowserNode(node)!, 
                    UiNodeAttribute.Url)
                : null;

            try
            {
                // Any exception from validation, not just a rejection, turns into a null result.
                await _urlFilterService.EnsureValid(url);
            }
            catch
            {
                return null;
            }

            string? pdfFilePath = await _pdfViewerService.GetOpenFileAsync(node, processName, token);
            if (pdfFilePath != null)
            {
                return pdfFilePath;
            }

            var localFilePath = url.GetLocalFileUrl();
            if (localFilePath.IsNullOrEmpty())
            {
                return null;
            }

            if (localFilePath.IsPdfFile() || localFilePath.IsImageFile())
            {
                // If the path as given does not exist, percent escapes are decoded, so
                // C:/My%20Docs/a.pdf becomes C:/My Docs/a.pdf, and the decoded path is returned
                // without checking that it exists.
                if (!_fileSystemService.FileExists(localFilePath))
                {
                    localFilePath = Uri.UnescapeDataString(localFilePath);
                }

                return localFilePath;
            }

            // Local files of any other type yield null.
            return null;
        }
    }
}
