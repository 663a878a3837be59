using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using UiPath.OCR.Contracts.Activities;
using UiPath.OCR.Contracts.DataContracts;

namespace UiPath.OCR.Contracts;

/// <summary>
/// Legacy base. Implementers return OcrActivityResult, and PerformOCRAsync converts it to OCRResult
/// for the current pipeline.
/// </summary>
[Obsolete("Please use OCRAsyncCodeActivity")]
public abstract class OCREngineAsyncCodeActivity : AsyncCodeActivity<IEnumerable<KeyValuePair<Rectangle, string>>>, IOCREngineActivity, IOCREngineWithOptions, IOCRActivity, ITrackingActivity
{
    [Browsable(false)]
    public virtual InArgument<Image> Image { get; set; }

    [Browsable(false)]
    public virtual InArgument<string> PredictionId { get; set; }
    [Browsable(false)]
    public virtual InArgument<string> Language { get; set; }

    /// <summary>
    /// Get the text discovered in the image
    /// </summary>
    [Browsable(false)]
    public virtual OutArgument<string> Text { get; set; }

    /// <summary>
    /// Get additional OCR information discovered in the image
    /// </summary>
    [Browsable(false)]
    public virtual OutArgument<OcrActivityResult> Output { get; set; }

    /// <summary>
    /// Used only for EDT integration.
    /// </summary>
    [Browsable(false)]
    public virtual bool ExtractWords { get; set; }

    /// <summary>
    /// GetOptions returns this same dictionary, so callers that modify it change this activity's
    /// options.
    /// </summary>
    protected Dictionary<string, object> Options = new Dictionary<string, object>();
    /// <summary>
    /// Explicit implementation that exposes the base Result argument to IOCREngineActivity callers.
    /// </summary>
    OutArgument<IEnumerable<KeyValuePair<Rectangle, string>>> IOCREngineActivity.Result
    {
        get { return base.Result; }
    }

    /// <summary>
    /// Asynchronously execute OCR on the provided image
    /// </summary>
    /// <param name="image">The image to execute OCR on</param>
    /// <param name="ct">The CancelationToken given to this activity</param>
    /// <returns>An OCR result ready to be used in UiPath</returns>
    public abstract Task<OcrActivityResult> ExecuteOCRAsync(Image image, CancellationToken ct);

    public abstract OcrActivityResult ExecuteOCR(Image image);

    /// <summary>
    /// Gets options provided by the internal settings and the activity's input fields
    /// </summary>
    /// <returns>A dictionary of options</returns>
    public virtual Dictionary<string, object> GetOptions() => Options;

    /// <summary>
    /// The default ignores options. Override this to use them.
    /// </summary>
    public virtual Task<OcrActivityResult> ExecuteOCRAsync(Image image, Dictionary<string, object> options, CancellationToken ct)
    {
        return ExecuteOCRAsync(image, ct);
    }

    public async Task<OCRResult> PerformOCRAsync(Image image, Dictionary<string, object> options, CancellationToken ct)
    {
        // A null result from ExecuteOCRAsync throws here. Characters are regrouped into words by
        // their WordIndex.
        return (await ExecuteOCRAsync(image, options, ct)).AsOCRResult();
    }

    public abstract OcrActivityResult GetOCROutput();
}
