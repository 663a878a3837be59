/*
 * Base for older scrape engines, where subclasses supply a name, a priority, a settings control, a
 * workflow activity and an OCR call on a bitmap.
 */
using System;
using System.Activities;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using UiPath.OCR.Contracts;

namespace UiPath.OCR.Contracts.Scrape;

[Obsolete("Please use OCRScrapeBase")]
public abstract class ScrapeEngineBase
{
    public abstract string Name { get; }

    public abstract int Priority { get; }

    public virtual ScrapeEngineUsages Usage { get; }

    protected ScrapeEngineBase() { }

    [Obsolete("This method is obsolete. Use GetScrapeControl() instead.", false)]
    public virtual ScrapeControlBase GetScrapeControl(ScrapeEngineUsages usage)
    {
        return GetScrapeControl();
    }

    public abstract ScrapeControlBase GetScrapeControl();

    public abstract Activity CreateOcrEngineActivity(InArgument<Image> imageArgument);

    public abstract Task<OcrActivityResult> ScrapeOCRAsync(Bitmap image);

    /// <summary>
    /// Ignores usage and the cancellation token and calls the one-argument overload, so overriding
    /// that overload alone is enough.
    /// </summary>
    public virtual Task<OcrActivityResult> ScrapeOCRAsync(Bitmap image, ScrapeEngineUsages usage, CancellationToken cancellationToken)
    {
        return ScrapeOCRAsync(image);
    }
}
