using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Models;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    /// <summary>
    /// Images, text and PDF details of the indicated data.
    /// </summary>
    internal interface IIndicatedDataService
    {
        /// <summary>
        /// All images of the indicated data, unlike GetFirstImageAsync, which returns only the
        /// first.
        /// </summary>
        Task<ImageInfo[]> GetImagesAsync(IIndicatedData data, CancellationToken token);

        /// <summary>
        /// Get first image (filled with ImageWidth and ImageHeight)
        /// </summary>
        Task<ImageInfo[]> GetFirstImageAsync(IIndicatedData data, bool useScaled, CancellationToken token);

        /// <summary>
        /// Get text
        /// </summary>
        Task<DocumentText> GetTextAsync(IIndicatedData data, CancellationToken token);

        /// <summary>
        /// Get document text from local node
        /// </summary>
        /// <param name="node">Node</param>
        /// <param name="isBrowser">Is browser?</param>
        /// <param name="token">Cancellation token</param>
        Task<DocumentText> GetTextByNodeAsync(IUiNodeX node, bool isBrowser, CancellationToken token);

        /// <summary>
        /// Get PDF information
        /// </summary>
        Task<PdfInfo> GetPdfInfoAsync(IIndicatedData data, CancellationToken token);

        /// <summary>
        /// Try to refresh the image
        /// </summary>
        /// <param name="data">Data</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>True if the image was refreshed, false if not or error</returns>
        Task<bool> RefreshImageAsync(IndicateElementData data, CancellationToken token);
    }
}
