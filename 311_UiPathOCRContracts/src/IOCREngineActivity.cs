/*
 * Defines the engine-facing surface of an OCR activity: settable image, language and
 * word-extraction inputs, readable outputs, and synchronous and async OCR calls that return
 * OcrActivityResult. Two internal extensions add a skew-angle flag and an OCR call that takes an
 * explicit options dictionary.
 */
using System.Collections.Generic;
using System.Activities;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.OCR.Contracts
{
    public interface IOCREngineActivity
    {
        InArgument<Image> Image { set; }
        InArgument<string> Language { get; set; }
        OutArgument<IEnumerable<KeyValuePair<Rectangle, string>>> Result { get; }
        OutArgument<string> Text { get; }
        OutArgument<OcrActivityResult> Output { get; }

        bool ExtractWords { set; }

        Task<OcrActivityResult> ExecuteOCRAsync(Image image, CancellationToken ct);
        OcrActivityResult ExecuteOCR(Image image);
        /// <summary>
        /// In the activity bases shown, this is null until a workflow run succeeds.
        /// </summary>
        OcrActivityResult GetOCROutput();
    }

    internal interface IOCREngineWithComputeSkewAngle : IOCREngineActivity
    {
        bool ComputeSkewAngle { get; set; }
    }

    internal interface IOCREngineWithOptions
    {
        Task<OcrActivityResult> ExecuteOCRAsync(Image image, Dictionary<string, object> options, CancellationToken ct);
    }
}
