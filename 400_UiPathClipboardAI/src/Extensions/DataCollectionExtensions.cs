using UiPath.ClipboardAI.Models;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.ClipboardAI.Extensions;

internal static class DataCollectionExtensions
{
    /// <summary>
    /// Copies the collection and shrinks its four images to full HD, leaving the original
    /// untouched.
    /// </summary>
    public static DataCollection GetDataCollectionWithScaledDownImages(this DataCollection dataCollection)
    {
        var scaledDownDataCollection = dataCollection.Clone();
        
        scaledDownDataCollection.SourceImageBase64 = dataCollection.SourceImageBase64.ScaleDownToFullHd();
        scaledDownDataCollection.TargetImageBase64 = dataCollection.TargetImageBase64.ScaleDownToFullHd();
        scaledDownDataCollection.TargetImageCVAnalysisBase64 = dataCollection.TargetImageCVAnalysisBase64.ScaleDownToFullHd();
        scaledDownDataCollection.PostExecutionTargetImageBase64 = dataCollection.PostExecutionTargetImageBase64.ScaleDownToFullHd();

        return scaledDownDataCollection;
    }
}
