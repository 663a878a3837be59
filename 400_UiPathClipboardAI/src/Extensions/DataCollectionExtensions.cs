using Newtonsoft.Json;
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

    /// <summary>
    /// The collection as JSON: with its images and PDF (base64 texts) when asked, else without them (the events and
    /// analyses only); the type names of its values are written unless asked not to.
    /// </summary>
    public static string ToJson(this DataCollection dataCollection, bool base64 = false, bool withoutTypeInformation = false)
    {
        var data = dataCollection;
        if (!base64)
        {
            data = dataCollection.Clone();
            data.SourceImageBase64 = null;
            data.SourcePdfBase64 = null;
            data.TargetImageBase64 = null;
            data.TargetImageCVAnalysisBase64 = null;
            data.PostExecutionTargetImageBase64 = null;
        }

        return JsonConvert.SerializeObject(data, new JsonSerializerSettings
        {
            TypeNameHandling = withoutTypeInformation ? TypeNameHandling.None : TypeNameHandling.Auto
        });
    }
}
