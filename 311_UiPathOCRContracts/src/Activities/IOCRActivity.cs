/*
 * Declares three interfaces an OCR activity can implement: an image input with an async OCR call
 * that takes an options dictionary plus an options getter, a prediction-id input, and a no-op
 * execution flag.
 */
using System.Activities;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.OCR.Contracts.Activities
{
    public interface IOCRActivity
    {
        InArgument<Image> Image { get; set; }
        
        Task<DataContracts.OCRResult> PerformOCRAsync(Image image, Dictionary<string, object> options, CancellationToken ct);

        Dictionary<string, object> GetOptions();
    }

    public interface ITrackingActivity
    {
        InArgument<string> PredictionId { get; set; }
    }
    public interface IOCRActivityWithNoopExecution
    {
        bool NoopExecution { get; set; }
    }
}
