using UiPath.Semantic.Activities.Enums;

namespace UiPath.Semantic.Activities.Models
{
    internal record ClassifierSourceType()
    {
        /// <summary>
        /// Both detection types are None; record equality makes other instances with both None
        /// equal.
        /// </summary>
        public static readonly ClassifierSourceType None = new ClassifierSourceType
        {
            DetectionType = DetectionType.None,
            LLMDetectionType = DetectionType.None
        };

        public DetectionType DetectionType { get; init; }

        public DetectionType LLMDetectionType { get; init; }

        /// <summary>The extractor the classifier chose for a universal source, and the region it classified.</summary>
        public UniversalExtractorType UniversalExtractorType { get; init; }

        public System.Drawing.Rectangle? Region { get; init; }
    }
}
