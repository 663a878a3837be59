/*
 * Describes which detection type to use, optionally tied to a custom model identifier and a
 * universal extractor choice; the pair class couples source and target descriptions with their app
 * identifiers and a last-used time.
 */
using System;
using UiPath.Semantic.Activities.Enums;

namespace UiPath.Semantic.Activities.Models
{
    internal record DetectionTypeData
    {
        public DetectionTypeData()
        {
        }

        public DetectionTypeData(DetectionType detectionType)
        {
            DetectionType = detectionType;
        }

        public DetectionTypeData(DetectionType detectionType, string id)
        {
            DetectionType = detectionType;
            CustomModelIdentifier = id;
        }

        /// <summary>
        /// Shared instance; since records compare by value, a new
        /// DetectionTypeData(DetectionType.None) with no other values set equals it.
        /// </summary>
        public static DetectionTypeData None { get; } = new DetectionTypeData(DetectionType.None);

        public DetectionType DetectionType { get; init; }

        public string CustomModelIdentifier { get; init; }

        /// <summary>For the universal extractor: which extractor runs.</summary>
        public UniversalExtractorType? UniversalExtractorType { get; set; }

        /// <summary>
        /// Lets a bare DetectionType be passed wherever DetectionTypeData is expected, producing a
        /// new instance without an identifier.
        /// </summary>
        public static implicit operator DetectionTypeData(DetectionType detectionType) =>
            new DetectionTypeData(detectionType);

        /// <summary>
        /// Adds the identifier only when it is non-empty, e.g. "Type: None, Identifier: m1" instead
        /// of just "Type: None".
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(CustomModelIdentifier))
            {
                return $"Type: {DetectionType}, Identifier: {CustomModelIdentifier}";
            }

            return $"Type: {DetectionType}";
        }
    }

    internal class DetectionTypeDataPair
    {
        public DetectionTypeData Source { get; init; }
        public DetectionTypeData Target { get; init; }
        public string SourceAppIdentifier { get; init; }
        public string TargetAppIdentifier { get; init; }
        public DateTime LastUsed { get; set; }
    }
}
