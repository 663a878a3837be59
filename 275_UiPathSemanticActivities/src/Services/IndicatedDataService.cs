/*
 * Turns indicated data, meaning a UI node with a captured screenshot or a path to a PDF, text or
 * image file, into images, text or PDF content. When the node reports no clipping region, file
 * sources are tried first: PDF pages through the PDF service, text files read from disk, and image
 * files loaded from disk. Otherwise the screenshot base64 carried on the data is used. Text comes
 * from the PDF text layer first, then from OCR of rendered pages or of a single image, with OCR
 * words regrouped into lines. Page counts are capped by a configured maximum.
 */
using System.Drawing;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Contracts.ActivityActions;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Shared.Text;

namespace UiPath.Semantic.Activities.Services;

internal class IndicatedDataService : IIndicatedDataService
{
    private readonly IPdfService _pdfService;
    private readonly IImageService _imageService;
    private readonly IComputerVisionService _computerVisionService;
    private readonly IFileSystemService _fileSystemService;
    private readonly IScreenshotService _screenshotService;
    private readonly IDriverService _driverService;
    /// <summary>
    /// Read from configuration once in the constructor, so later configuration changes do not
    /// affect this instance.
    /// </summary>
    private readonly int _maxPages;

    public IndicatedDataService(
        IPdfService pdfService,
        IImageService imageService,
        IComputerVisionService computerVisionService,
        IFileSystemService fileSystemService,
        IScreenshotService screenshotService,
        IConfigService configService,
        IDriverService driverService)
    {
        _pdfService = pdfService;
        _imageService = imageService;
        _computerVisionService = computerVisionService;
        _fileSystemService = fileSystemService;
        _screenshotService = screenshotService;
        _driverService = driverService;
        _maxPages = configService.Get().Settings.PdfMaxPages;
    }

    public Task<ImageInfo[]?> GetImagesAsync(IIndicatedData? data, CancellationToken token)
        => GetImagesInternalAsync(data, _maxPages, false, token);

    /// <summary>
    /// Unlike GetImagesAsync, this caps PDF rendering at one page and can swap in the scaled
    /// screenshot.
    /// </summary>
    public Task<ImageInfo[]?> GetFirstImageAsync(IIndicatedData? data, bool useScaled, CancellationToken token)
        => GetImagesInternalAsync(data, 1, useScaled, token);

    /// <summary>
    /// The order of attempts is: PDF text layer, OCR of rendered PDF pages, text file contents,
    /// image file, and then OCR of the screenshot, with the first usable result returned.
    /// </summary>
    public async Task<DocumentText?> GetTextAsync(IIndicatedData? data, CancellationToken token)
    {
        string imageBase64 = data?.ImageBase64;

        // File sources are consulted only when the node has no clipping region; with a region, the
        // screenshot is sent straight to OCR.
        if (_driverService.GetClippingRegion(data.Node).IsNullOrEmpty())
        {
            var pdfFilePath = data?.FilePath;

            if (pdfFilePath.IsPdfFile())
            {
                var result = await _pdfService.GetDocumentTextAsync(pdfFilePath, data!.FilePageIndex, _maxPages, token);

                // Whitespace-only text counts as missing, so a PDF without a usable text layer
                // falls through to OCR of its rendered pages.
                if (!string.IsNullOrWhiteSpace(result?.Text))
                {
                    return result;
                }

                // Cancellation yields null rather than an exception.
                if (token.IsCancellationRequested)
                {
                    return null;
                }

                var images = await _pdfService.GetPagesAsBase64Async(pdfFilePath, data.FilePageIndex, _maxPages, token);

                if (token.IsCancellationRequested)
                {
                    return null;
                }

                if (images is { Length: > 0 })
                {
                    // All rendered pages go to OCR in a single call; a null OCR result lets the
                    // later branches run.
                    var ocrResult = await GetOCRAsync(images.Select(p => p.ImageBase64), token);

                    if (ocrResult != null)
                    {
                        return ocrResult;
                    }
                }
            }

            // The file's text is returned as read, with no whitespace check.
            if (pdfFilePath.IsTextFile() && _fileSystemService.TryReadAllText(pdfFilePath, out var text))
            {
                return new DocumentText(text);
            }

            // A loaded image file replaces the screenshot as the OCR input.
            if (pdfFilePath.IsImageFile() && _imageService.TryLoadImage(pdfFilePath, out var imageBase64_, out _))
            {
                imageBase64 = imageBase64_;
            }
        }

        if (string.IsNullOrWhiteSpace(imageBase64))
        {
            return null;
        }

        return await GetOCRAsync(new[] { imageBase64 }, token);
    }

    /// <summary>
    /// Captures the node, wraps the capture as indicated data and reuses GetTextAsync, so a
    /// clipping region on the node sends the capture straight to OCR.
    /// </summary>
    public async Task<DocumentText?> GetTextByNodeAsync(IUiNodeX? node, bool isBrowser, CancellationToken token)
    {
        if (node == null)
        {
            return null;
        }

        Image? image = null;

        try
        {
            var screenshotResult = await _screenshotService.TakeScreenshotAsync(node, isBrowser, false);
            image = screenshotResult?.Image;

            if (image == null)
            {
                return null;
            }

            var data = new IndicatedData
            {
                Node = node,
                ImageBase64 = image.ToBase64(),
                ImageSize = screenshotResult.ScreenshotArea.Size
            };

            return await GetTextAsync(data, token);
        }
        finally
        {
            // Disposed in finally, after its base64 was taken, so the bitmap is released on every
            // path, including exceptions.
            image?.Dispose();
        }
    }

    /// <summary>
    /// Returns null for non-PDF paths and for nodes with a clipping region, which are the cases
    /// GetTextAsync treats as screenshot-only.
    /// </summary>
    public async Task<PdfInfo?> GetPdfInfoAsync(IIndicatedData? data, CancellationToken token)
    {
        if (!data.FilePath.IsPdfFile())
        {
            return null;
        }

        if (!_driverService.GetClippingRegion(data.Node).IsNullOrEmpty())
        {
            return null;
        }

        return await _pdfService.GetPdfBase64Async(data.FilePath, data.FilePageIndex, _maxPages, token);
    }

    /// <summary>
    /// Returns true only when a fresh capture was written into ImageArea and ImageBase64. Otherwise
    /// the data keeps its previous image.
    /// </summary>
    public async Task<bool> RefreshImageAsync(IndicateElementData? data, CancellationToken token)
    {
        ITakeScreenshotResult? screenshotResult = null;

        try
        {
            if (data?.Node == null || !_driverService.IsValid(data.Node))
            {
                return false;
            }

            var node = data.Node;
            // The node is scrolled into view, without a highlight, before capture so the
            // screenshot reflects what is on screen.
            await _driverService.BringIntoViewAsync(node, HighlightColor.None, token);

            if (token.IsCancellationRequested)
            {
                return false;
            }

            var browserType = data.BrowserType;
            screenshotResult = await _screenshotService.TakeScreenshotAsync(node, browserType != NBrowserType.None, true);

            if (screenshotResult?.Image == null || token.IsCancellationRequested)
            {
                return false;
            }

            data.ImageArea = screenshotResult.ScreenshotArea;
            data.ImageBase64 = screenshotResult.Image.ToBase64();

            return true;
        }
        finally
        {
            // The image is needed only to produce base64, so it is released here whatever the
            // outcome.
            screenshotResult?.Image?.Dispose();
        }
    }

    /// <summary>
    /// Each element of the OCR result is one page's word array. Pages are turned into lines by
    /// GetByLine and joined with newlines, and text that is empty or only whitespace becomes null.
    /// </summary>
    private async Task<DocumentText?> GetOCRAsync(IEnumerable<string> imagesBase64, CancellationToken token)
    {
        var words = await _computerVisionService.GetOCRAsync(imagesBase64.ToArray(), token);

        if (words == null)
        {
            return null;
        }

        var text = string.Join(Environment.NewLine, words.Select(GetByLine));

        if (string.IsNullOrWhiteSpace(text))
        {
            return null;
        }

        return new DocumentText(text);
    }

    private async Task<ImageInfo[]?> GetImagesInternalAsync(
        IIndicatedData? data, int maxPages, bool useScaled, CancellationToken token)
    {
        if (data is null)
        {
            return null;
        }

        // Without a node, the clipping region is treated as empty, so file sources are considered.
        var clippingRegion = data.Node == null ? Rectangle.Empty : _driverService.GetClippingRegion(data.Node);

        if (clippingRegion.IsNullOrEmpty())
        {
            var pdfFilePath = data.FilePath;

            if (pdfFilePath.IsPdfFile())
            {
                var result = await _pdfService.GetPagesAsBase64Async(pdfFilePath, data.FilePageIndex, maxPages, token);

                if (result is { Length: > 0 })
                {
                    return result.Select(p => new ImageInfo { Base64 = p.ImageBase64, Size = p.Size }).ToArray();
                }
            }

            if (pdfFilePath.IsImageFile() && _imageService.TryLoadImage(pdfFilePath!, out var base64, out var size))
            {
                return new[]
                {
                    new ImageInfo
                    {
                        Base64 = base64,
                        Size = size
                    }
                };
            }
        }

        var imageBase64 = data.ImageBase64;
        var imageSize = data.ImageSize;

        // The scaled image's size is derived by dividing the original size by ImageScale. For
        // example, 1000×800 with a scale of 2 gives 500×400.
        if (useScaled && data.ImageScaledBase64 != null)
        {
            imageBase64 = data.ImageScaledBase64;
            imageSize = new Size(
                (int)(imageSize.Width / data.ImageScale),
                (int)(imageSize.Height / data.ImageScale));
        }

        if (!string.IsNullOrWhiteSpace(imageBase64))
        {
            return new[]
            {
                new ImageInfo
                {
                    Base64 = imageBase64,
                    Size = imageSize
                }
            };
        }

        return null;
    }

    /// <summary>
    /// A single entry's text is returned as is. With more entries, the entries after the first are
    /// grouped into rows by their Area, each row is joined with spaces, and the rows are joined
    /// with newlines.
    /// </summary>
    private static string GetByLine(IWordInfo[] pageWords)
    {
        if (pageWords == null || pageWords.Length == 0)
        {
            return string.Empty;
        }

        if (pageWords.Length == 1)
        {
            return pageWords[0].Text;
        }

        var words = pageWords.Skip(1)
            .GroupByRow(w => w.Area)
            .Select(w => string.Join(" ", w.Item2.Select(i => i.Text)));

        var text = string.Join(Environment.NewLine, words);

        return text;
    }
}
