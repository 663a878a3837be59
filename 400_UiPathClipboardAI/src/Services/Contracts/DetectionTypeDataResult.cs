using UiPath.Semantic.Activities.Models;

namespace UiPath.ClipboardAI.Services.Contracts
{
    /// <summary>
    /// Pairs detection data with whether it came from a fallback rather than a direct detection.
    /// </summary>
    internal record DetectionTypeDataResult(DetectionTypeData DetectionTypeData, bool IsFallback = false);
}
