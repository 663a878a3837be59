/*
 * Decides whether a UI node falls under the image limitation. It first resolves the node's file
 * path, then checks whether the node belongs to an image viewer. It returns the localized
 * ImageLimitation text on either match and null otherwise, including when the lookup was
 * cancelled.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.ClipboardAI.Properties;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.ClipboardAI.Services
{
    internal class NodeLimitationsService : INodeLimitationsService
    {
        private readonly INodeInfoService _nodeInfoService;
        private readonly IApplicationScreenshotNodeProvider _applicationScreenshotNodeProvider;

        /// <summary>
        /// Read once from configuration when the service is constructed.
        /// </summary>
        private readonly int _pdfMaxPages;

        public NodeLimitationsService(IConfigService configService, INodeInfoService nodeInfoService, IApplicationScreenshotNodeProvider appProvider)
        {
            _nodeInfoService = nodeInfoService;
            _applicationScreenshotNodeProvider = appProvider;
            _pdfMaxPages = configService.Get().Settings.PdfMaxPages;
        }

        public async Task<string> GetLimitationAsync(IUiNodeX node, CancellationToken token)
        {
            var filePath = await _nodeInfoService.GetNodeFilePathAsync(node, token);

            // Cancellation returns null rather than throwing, so callers see a cancelled check the
            // same as "no limitation".
            if (token.IsCancellationRequested) 
                return null;

            if (filePath != null && filePath.IsImageFile()) 
                return UiPath_ClipboardAI.ImageLimitation;

            // Reached only when the path is null or not an image file, so nodes shown in an image
            // viewer are still caught without a file path.
            if (await _applicationScreenshotNodeProvider.IsImageViewer(node)) 
                return UiPath_ClipboardAI.ImageLimitation;

            return null;
        }
    }
}
