using UiPath.Semantic.Activities.Models;

namespace UiPath.ClipboardAI.Services.Contracts
{
    /// <summary>
    /// Pairs detection data with whether it came from a fallback rather than a direct detection.
    /// </summary>
    internal record DetectionTypeDataResult(DetectionTypeData DetectionTypeData, bool IsFallback = false)
    {
        /// <summary>A recommendation that is final (true) or that a later detection may still refine.</summary>
        public DetectionTypeDataResult(DetectionTypeData detectionTypeData, bool isComplete, bool isFallback = false)
            : this(detectionTypeData, isFallback)
        {
            IsComplete = isComplete;
        }

        public bool IsComplete { get; init; } = true;
    }
}
